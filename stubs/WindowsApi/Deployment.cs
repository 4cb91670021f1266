// Stand-in for ClickOnce's System.Deployment.Application.ApplicationDeployment (not in Mono or
// .NET): only IsNetworkDeployed, which is false because nothing here is network deployed.
namespace System.Deployment.Application
{
    public static class ApplicationDeployment
    {
        public static bool IsNetworkDeployed => false;
    }
}
