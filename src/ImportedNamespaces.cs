// The maker's namespaces that src imports with `using` but takes no type from.
namespace Flush { }
namespace GarneTia { }
namespace Ixtefen.JSON { }
namespace Ixtefen.Net { }
namespace IxtefenAnalytics { }
namespace Normerix1 { }
namespace Projects.UI { }
namespace fBits.ExtensionMethods { }
namespace miraTo.Common { }
namespace miraTo.EventSystem { }
namespace miraTo.Serialization { }
