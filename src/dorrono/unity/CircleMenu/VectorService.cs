/*
 * 2D angle helpers working in radians.
 */
using UnityEngine;

namespace dorrono.unity.CircleMenu
{
    public class VectorService
    {
        public Vector2 Rotate(Vector2 vector, float angle)
        {
            var sin = Mathf.Sin(angle);
            var cos = Mathf.Cos(angle);

            float tx = vector.x;
            float ty = vector.y;
            // Rotates counter-clockwise by angle.
            return new Vector2((cos * tx) - (sin * ty), (sin * tx) + (cos * ty));
        }

        public bool AngleBetween(float m, float start, float end)
        {
            var s = new Vector2(Mathf.Cos(start), Mathf.Sin(start));
            var e = new Vector2(Mathf.Cos(end), Mathf.Sin(end));
            var v = new Vector2(Mathf.Cos(m), Mathf.Sin(m));

            var d1 = AlphaDiff(s, e);
            var d2 = AlphaDiff(v, e);

            // True when m lies on the arc running counter-clockwise from end to start. Example:
            // start π/2, end 0, m π/4 gives d2 π/4 < d1 π/2. m equal to end counts; m equal to
            // start does not.
            return d2 < d1;
        }

        /// <summary>
        /// Returns the clockwise angle from v1 to v2, in [0, 2π).
        /// </summary>
        public float AlphaDiff(Vector2 v1, Vector2 v2)
        {
            float result = Mathf.Atan2(v2.x * v1.y - v2.y * v1.x, Vector2.Dot(v2, v1));
            return (result < 0) ? (result + 2 * Mathf.PI) : result;
        }
    }
}
