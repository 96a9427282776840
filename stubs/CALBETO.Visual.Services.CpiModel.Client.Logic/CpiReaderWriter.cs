// Plain stand-in for the application server's client assembly, which is not available: ModelFactory loads these classes by name.
using CALBETO.Visual.Services.CpiModel.Shared;

namespace CALBETO.Visual.Services.CpiModel.Client.Logic.CpiReaderWriter
{
  public class ClientModelReader : ModelReaderDefault
  {
  }

  public class ClientModelWriter : ModelWriterDefault
  {
  }
}
