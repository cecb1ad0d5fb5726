// Stand-in for the maker's NetLibrary.Log namespace: the program imports it and calls nothing in it.
namespace NetLibrary.Log
{
    public static class LogNamespace { }
}
