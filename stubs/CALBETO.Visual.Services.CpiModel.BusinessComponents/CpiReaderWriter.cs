// Plain stand-in for the application server's server assembly, which is not available: ModelFactory loads these classes by name.
using CALBETO.Visual.Services.CpiModel.Shared;

namespace CALBETO.Visual.Services.CpiModel.BusinessComponents.CpiReaderWriter
{
  public class ServerModelReader : ModelReaderDefault
  {
  }

  public class ServerModelWriter : ModelWriterDefault
  {
  }
}
