namespace TalnoFen
{
    /// <summary>
    /// A scene object with playable media (audio, video or timer) that Iris can pause and resume.
    /// </summary>
    public interface IMedia
    {
        bool IsPlaying();
        void Play();
        void Stop();
        void Pause();
        void SetTime(int time);
    }
}
