// Stand-in for UnityGLTF: plain replacement so the project's code runs outside Unity.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityGLTF
{
    // Loads a glTF model as a plain child GameObject (no mesh, no renderer) carrying an Animation.
    public class GLTFComponent : MonoBehaviour
    {
        public string GLTFUri;

        // The Animation components of the loaded model (empty before Load; clones keep theirs).
        public IEnumerable<Animation> Animations
        {
            get { return GetComponentsInChildren<Animation>(); }
        }

        // Completes a frame later, on the loop thread, once the model child exists.
        public Task Load()
        {
            var done = new TaskCompletionSource<bool>();
            Host.Post(() =>
            {
                var model = new GameObject(Path.GetFileNameWithoutExtension(GLTFUri ?? "model"));
                model.transform.SetParent(transform, false);
                model.AddComponent<Animation>();
                done.SetResult(true);
            });
            return done.Task;
        }
    }
}

namespace UnityGLTF.Extensions
{
    // Only imported by the project (ExternalStorageChecker); a namespace needs a public type to exist in the built assembly.
    public static class NamespaceMarker
    {
    }
}
