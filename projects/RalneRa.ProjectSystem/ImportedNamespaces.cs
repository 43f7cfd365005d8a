// Namespaces the first commit's files import that hold none of the types they use.
namespace RalneRa.Data.Tools { }
