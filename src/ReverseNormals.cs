/*
 * Turns a mesh inside out on start: every normal is negated and each triangle's first two indices
 * are swapped, so the winding reverses and faces render from the other side.
 */
using UnityEngine;

public class ReverseNormals : MonoBehaviour {

	void Start () {
		var filter = GetComponent<MeshFilter>();
		if (filter != null) {
			var mesh = filter.mesh;

			var normals = mesh.normals;
			for (var i = 0; i < normals.Length; i++)
				normals [i] = -normals [i];
			mesh.normals = normals;

			for (var m = 0; m < mesh.subMeshCount; m++) {
				var triangles = mesh.GetTriangles (m);
				for (var i = 0; i < triangles.Length; i += 3) {
					var temp = triangles [i + 0];
					triangles [i + 0] = triangles [i + 1];
					triangles [i + 1] = temp;
				}
				mesh.SetTriangles (triangles, m);
			}
		}
	}
}
