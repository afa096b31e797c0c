namespace WeldaTix.Ressources
{
    /// <summary>
    /// Resource manager of the reading screen's strings (StringsReleve.resx).
    /// </summary>
    internal class StringsReleve
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("WeldaTix.Ressources.StringsReleve", typeof(StringsReleve).Assembly);
                return resourceMan;
            }
        }
    }
}
