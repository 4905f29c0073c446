namespace TalnoFen
{
    /// <summary>
    /// Reports the scene clock in seconds.
    /// </summary>
    public delegate void TimeUpdateEventHandler(double seconds);

    /// <summary>
    /// Raised once when the scene's media has finished.
    /// </summary>
    public delegate void OnDoneEventHandler();

    /// <summary>
    /// The 360° image or video sphere of a scene, as Iris drives it.
    /// </summary>
    public interface IScene
    {
        event TimeUpdateEventHandler timeUpdateHandler;
        event OnDoneEventHandler onDoneHandler;

        bool IsPlaying();
        void Play(bool bPlay = true);
        void Jump(float time);
        double GetTime();
        /// <summary>
        /// Keeps the sphere through the next scene load, so it can fade out over the new scene.
        /// </summary>
        void DontDestroySphere();
        void FadeOutAndDestroySphere(System.Action done);
    }
}
