namespace Dralavia.VSL
{
    /// <summary>
    /// Functions of the VSL system: graphs stored as XML under a common prefix, called by
    /// function nodes.
    /// </summary>
    public static class CVSLFunctionManager
    {
        /// <summary>
        /// Folder and name prefix of the function XML files below Resources.
        /// </summary>
        public const string FunctionPrefix = "VSL/Functions/";
    }
}
