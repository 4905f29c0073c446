namespace Services
{
    /// <summary>
    /// Texts shown on the scenarios screen.
    /// </summary>
    public static class SingletonService
    {
        public const string NO_SCENARIO = "No scenarios found";
        public const string USE_DOWNLOADED_SCENARIOS_OFFLINE = "You are offline. Use your downloaded scenarios.";
    }
}
