// Stand-in for UnityEngine.Profiling and UnityEngine.Assertions: imported by the code, nothing used.
namespace UnityEngine.Profiling { public static class Profiler { } }
namespace UnityEngine.Assertions { public static class Assert { } }
