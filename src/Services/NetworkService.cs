/*
 * Keeps a single long-lived object that tracks whether the device has internet access. Init runs
 * from both Awake and Start; the first instance becomes control and survives scene loads, while
 * any later instance destroys its own GameObject. Update polls Application.internetReachability
 * every frame and sets isOnline, which IsOnline reports.
 */
using UnityEngine;

namespace Services
{
    public class NetworkService : MonoBehaviour
    {
        public static NetworkService control;

        private string m_ReachabilityText;

        private bool isOnline;

        void Awake()
        {
            Init();
        }

        void Start()
        {
            Init();
        }

        void Init()
        {
            // Until the first Update runs, isOnline is true, so an early IsOnline call reports
            // online.
            isOnline = true;
            if (control == null)
            {
                DontDestroyOnLoad(gameObject);
                control = this;
            }
            else if (control != this)
            {
                Destroy(gameObject);
            }    
        }

        private void Update()
        {
            // NotReachable sets offline; carrier data and local network both count as online.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_ReachabilityText = "Not Reachable.";
                isOnline = false;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                m_ReachabilityText = "Reachable via carrier data network.";
                isOnline = true;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                m_ReachabilityText = "Reachable via Local Area Network.";
                isOnline = true;
            }
        }

        public bool IsOnline()
        {
            return isOnline;
        }
    }
}
