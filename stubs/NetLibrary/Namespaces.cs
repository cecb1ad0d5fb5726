// Stand-ins for namespaces of the maker's NetLibrary that the program imports and calls nothing in (see README).
namespace NetLibrary.Net { public static class NetNamespace { } }
namespace NetLibrary.Security { public static class SecurityNamespace { } }
namespace NetLibrary.WinForm { public static class WinFormNamespace { } }
namespace NetLibrary.Text { public static class TextNamespace { } }
namespace NetLibrary.Cache { public static class CacheNamespace { } }
namespace NetLibrary.Log { public static class LogNamespace { } }
