namespace LandeRen.Foundation.Common.Web
{
    /// <summary>
    /// Base of the service types; each names the application that serves its calls.
    /// </summary>
    public abstract class AllServiceTypes
    {
        protected AllServiceTypes(string appName)
        {
            AppName = appName;
        }

        public string AppName { get; }
    }
}
