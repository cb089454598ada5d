// Stand-in for a JSON library's namespace, not the library: the files import it and call nothing in it.
namespace JsonFx.Json { }
