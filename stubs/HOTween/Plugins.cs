// Stand-in for the HOTween tweening asset: its plugin namespaces, which src imports without naming anything in them.
namespace Holoville.HOTween.Plugins { }
namespace Holoville.HOTween.Plugins.Core { }
