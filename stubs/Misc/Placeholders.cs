// Placeholders for namespaces that the game imports but uses nothing from: the TinyIoC container,
// JetBrains' code annotations, the Stores purchasing helpers and VoxelBusters' utilities.
namespace TinyIoC { internal sealed class TinyIoCPlaceholder { } }
namespace JetBrains.Annotations { internal sealed class AnnotationsPlaceholder { } }
namespace Stores { internal sealed class StoresPlaceholder { } }
namespace Stores.Purchasing.Interop.iOS { internal sealed class InteropPlaceholder { } }
namespace VoxelBusters.Utility { internal sealed class UtilityPlaceholder { } }
