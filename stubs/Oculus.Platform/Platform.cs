// Stand-in for the Oculus Platform SDK (store entitlement): plain replacement so the project's code runs outside Unity.
using UnityEngine;

namespace Oculus.Platform
{
    public static class Core
    {
        // Nothing to start: there is no platform service.
        public static void AsyncInitialize()
        {
        }
    }

    public class Message
    {
        public delegate void Callback(Message message);

        public Message(bool isError)
        {
            IsError = isError;
        }

        public bool IsError { get; }
    }

    // A pending platform call; its callback runs on the loop thread at the start of the next frame.
    public class Request
    {
        private readonly Message answer;

        public Request(Message answer)
        {
            this.answer = answer;
        }

        public Request OnComplete(Message.Callback callback)
        {
            Host.Post(() => callback?.Invoke(answer));
            return this;
        }
    }

    public static class Entitlements
    {
        private static volatile bool entitled;

        // "Not entitled" (IsError) unless a test has called SetEntitled(true).
        public static Request IsUserEntitledToApplication()
        {
            return new Request(new Message(!entitled));
        }

        // Stand-in only: only tests call this.
        public static void SetEntitled(bool value)
        {
            entitled = value;
        }
    }
}
