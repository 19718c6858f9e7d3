namespace MLRuntime
{
    /// <summary>
    /// Tells open dialogs that the client language has changed, so they set their texts again (ml_UpdateControls).
    /// </summary>
    public static class MLRuntime
    {
        public delegate void LanguageChangedDelegate();

        public static event LanguageChangedDelegate LanguageChanged;
    }
}
