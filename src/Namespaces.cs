// Namespaces the scripts name in a using; what they held is not called by the scripts.
namespace UnityExtensions { }
namespace EntityExtensions { }
