/*
 * Draws editor debug lines through Unity's Debug.DrawLine: an X marker at a point, or a polyline
 * through a series of points.
 */
using UnityEngine;

namespace TordeRel
{
    public static class DebugHelper
    {
        public static void DrawX(
            Vector3 position, float lineLength, Color color, float duration = 0)
        {
            float halfLineLength = lineLength / 2;
            // With lineLength 2 the offsets are (1,1,0) and (1,-1,0), so each stroke runs from
            // position minus an offset to position plus it; the X lies in the XY plane and each
            // stroke is lineLength times √2 long.
            Vector3 rightLine = new Vector3(1, 1, 0) * halfLineLength;
            Vector3 leftLine = new Vector3(1, -1, 0) * halfLineLength;

            Debug.DrawLine(position - rightLine, position + rightLine, color, duration);
            Debug.DrawLine(position - leftLine, position + leftLine, color, duration);
        }

        public static void DrawLines(Color color, float duration, params Vector3[] positions)
        {
            // n points give n-1 segments, and fewer than two points draw nothing.
            for (int i = 0; i < positions.Length - 1; i++)
            {
                Vector3 start = positions[i];
                Vector3 end = positions[i + 1];

                Debug.DrawLine(start, end, color, duration);
            }
        }
    }
}
