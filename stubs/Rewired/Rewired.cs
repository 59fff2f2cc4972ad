// Stand-in for Rewired: nothing of the input library is used, only its namespaces are named.
namespace Rewired
{
    public static class ReInput { }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule { }
}
