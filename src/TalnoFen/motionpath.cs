/*
 * Reads a motion path from JSON: timing settings plus an ordered list of points, each with an
 * optional scale and rotation. Rotations arrive in radians and are stored as degrees with the y
 * and z signs flipped, the same conversion ObjectData applies to its own rotation.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace TalnoFen
{
	public class MotionPathData
    {
        public bool visInMotion;
        public float begin;
        public float interval;
        /// <summary>
        /// Starts empty, so a path without positions has zero points rather than null.
        /// </summary>
        public MotionPathPoint[] positions = new MotionPathPoint[0];

        public MotionPathData(JSONNode node)
        {
            visInMotion = node["visInMotion"];
            begin = node["begin"];
            interval = node["interval"];
            if (node["positions"] != null)
            {
                JSONArray pPoints = node["positions"].AsArray;
                positions = new MotionPathPoint[pPoints.Count];
                for (int i = 0; i < pPoints.Count; i++)
                {
                    positions[i] = new MotionPathPoint(pPoints[i]);
                }
            }
        }
    }

    public class MotionPathPoint
    {
        public float p;
        public float y;
        /// <summary>
        /// These are nullable so that a point without s or r can be told apart from one with zero
        /// values.
        /// </summary>
        public Vector2? s;
        public Vector3? r;

        public MotionPathPoint(JSONNode node)
        {
            p = node["p"];
            y = node["y"];
            if (node["s"] != null)
            {
                JSONObject scaleJSON = node["s"].AsObject;
                s = new Vector2(scaleJSON["w"],scaleJSON["h"]);
            }
            if (node["r"] != null)
            {
                JSONObject rotateJSON = node["r"].AsObject;
                // Example: x = π/2 gives 90, while y = π/2 gives -90 after the sign flip.
                float r2d = 180.0f / (float)Math.PI;
                r = new Vector3(rotateJSON["x"] * r2d, rotateJSON["y"] * r2d * -1.0f, rotateJSON["z"] * r2d * -1.0f);
            }
        }
    }
}
