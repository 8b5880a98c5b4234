/*
 * Decides whether a chromaticity point falls inside the red, green or blue region of the product's
 * gamut; each region is a fixed polygon of (x, y) vertices. The single instance's constructor
 * fills three static vertex arrays, and JudgePointValid tests them in turn with an even-odd
 * ray-crossing check plus a closeness test at the leading vertices. The custom-gamut window's drag
 * handler uses the result to keep each handle inside its own primary's region.
 */
using BRARARIO.ControllerMode;
using System;
using System.Drawing;
using System.Windows;
using Common.ImageQuality;
using Common.ImageQuality.Enum;
using Newtonsoft.Json;
using BRARARIO.ControllerNetworkLayer;

namespace ImageQualityEngine
{
    public class BoundaryHelper
    {
        /// <summary>
        /// 单例实现
        /// </summary>
        public static BoundaryHelper Instance = new BoundaryHelper();

        /// <summary>
        /// 获取各个基色的边界点
        /// </summary>
        private BoundaryHelper()
        {
            // The static arrays are filled here, once, from the static Instance initializer. Each
            // size must match its literal list below, or the copy loop runs past the end or leaves
            // default (0, 0) points. All three lists start at (0.33, 0.33), a vertex shared by
            // every region.
            m_rfencePnts = new PointF[4];
            m_gfencePnts = new PointF[11];
            m_bfencePnts = new PointF[6];

            PointF[] rfencePnts =
            {  new PointF(0.33f, 0.33f),
                       new PointF(0.493f, 0.512f),
                        new PointF(0.744f, 0.262f),
                        new PointF(0.427f, 0.119f)
            };

            for (var i = 0; i < 4; i++)
            {
                m_rfencePnts[i] = rfencePnts[i];
            }

            PointF[] gfencePnts = {
                        new PointF(0.33f, 0.33f),
                        new PointF(0.493f, 0.512f),
                        new PointF(0.22f, 0.761f),//4
                        new PointF(0.118f, 0.822f),//5
                        new PointF(0.073f, 0.831f),//6
                       new PointF(0.026f, 0.785f),//7
                        new PointF(0.007f, 0.703f),//8
                        new PointF(0.004f, 0.598f),//9
                        new PointF(0.009f, 0.503f),//10
                       new PointF(0.028f, 0.394f), //11
                        new PointF(0.041f, 0.317f)//1
                        };

            for (var i = 0; i < 11; i++)
            {
                m_gfencePnts[i] = gfencePnts[i];
            }

            PointF[] bfencePnts ={
                        new PointF(0.33f, 0.33f),
                        new PointF(0.433f, 0.119f),
                        new PointF(0.179f, 0.004f),
                        new PointF(0.123f, 0.053f), 
                        new PointF(0.08f, 0.163f),  
                        new PointF(0.041f, 0.317f)
                        };

            for (var i = 0; i < 6; i++)
            {
                m_bfencePnts[i] = bfencePnts[i];
            }

        }

        /// <summary>
        /// 产品r、g、b边界点数据定义
        /// </summary> 
        private static PointF[] m_rfencePnts;
        private static PointF[] m_gfencePnts;
        private static PointF[] m_bfencePnts;


        /// <summary>
        /// Whether a chromaticity point lies in one of the primaries' regions, and in which one
        /// (red, green, then blue are tried; NONE when in none).
        /// </summary>
        public void JudgePointValid(PointF point, out bool isInBound, out LEDColorType colorType)
        {
            // Order matters: the first polygon that accepts the point wins, so (0.33, 0.33), a
            // vertex of all three, is reported as Red.
            colorType = pointInFences(point, m_rfencePnts, m_rfencePnts.Length) ? LEDColorType.Red
                : pointInFences(point, m_gfencePnts, m_gfencePnts.Length) ? LEDColorType.Green
                : pointInFences(point, m_bfencePnts, m_bfencePnts.Length) ? LEDColorType.Blue
                : LEDColorType.NONE;
            isInBound = colorType != LEDColorType.NONE;
        }

        /// <summary>
        /// 判断输入点是否多边形内或多边形上(射线法思想)
        /// </summary>
        /// <param name="pnt1">待判断点</param>
        /// <param name="fencePnts">多边形坐标点列表</param>
        /// <param name="fencePntsLen">多边形坐标点个数</param>
        /// <returns></returns>
        private bool pointInFences(PointF pnt1, PointF[] fencePnts, int fencePntsLen)
        {
            // An empty polygon contains nothing.
            if (fencePntsLen <= 0 || fencePnts == null)
            {
                return false;
            }
            // Exact hits on the first three vertices count as inside, since the crossing test
            // below can miss boundary points.
            if (fencePnts[0] == pnt1 || fencePnts[1] == pnt1 || fencePnts[2] == pnt1)
            {
                return true;
            }
            int j = 0, nCross = 0;

            for (int i = 0; i < fencePntsLen; i++)
            {
                // j is always the vertex after i, wrapping to 0 for the last, so every edge
                // including the closing one is visited.
                j = ((i == fencePntsLen - 1) ? 0 : (j + 1));

                // Horizontal edges are skipped: a horizontal ray cannot cross them, and they would
                // divide by zero below.
                if (fencePnts[i].Y == fencePnts[j].Y)
                {
                    continue;
                }
                // Keeps only edges whose y range holds the point's y in a half-open interval, so a
                // ray passing through a shared vertex counts it once, not twice.
                if ((pnt1.Y < fencePnts[i].Y || pnt1.Y >= fencePnts[j].Y) && (pnt1.Y < fencePnts[j].Y || pnt1.Y >= fencePnts[i].Y))
                {
                    continue;
                }
                // Finds where the edge meets the horizontal line through the point and counts a
                // crossing when that lies to the right. For (0.5, 0.3) in the red polygon, edge
                // (0.493, 0.512)-(0.744, 0.262) meets y = 0.3 at x ≈ 0.706, a crossing. Edge
                // (0.427, 0.119)-(0.33, 0.33) meets it at x ≈ 0.344, not to the right. One
                // crossing, so the point is inside.
                if (pnt1.X < (fencePnts[j].X - fencePnts[i].X) * (pnt1.Y - fencePnts[i].Y) / (fencePnts[j].Y - fencePnts[i].Y) + fencePnts[i].X)
                {
                    nCross = nCross + 1;
                }
            }

            // An odd number of crossings means inside.
            if (nCross % 2 > 0)
            {
                return true;
            }
            //判断是否在多边形上
            double dRadiusMin, dRadius;
            // Otherwise a point within 0.00001 of one of the first three vertices still counts as
            // inside; the loop starts from the distance to vertex 0 and checks it again.
            dRadiusMin = Math.Sqrt((double)((pnt1.X - fencePnts[0].X) * (pnt1.X - fencePnts[0].X) + (pnt1.Y - fencePnts[0].Y) * (pnt1.Y - fencePnts[0].Y)));
            dRadius = 0;
            for (var i = 0; i < 3; i++)
            {
                dRadius = Math.Sqrt((double)((pnt1.X - fencePnts[i].X) * (pnt1.X - fencePnts[i].X) + (pnt1.Y - fencePnts[i].Y) * (pnt1.Y - fencePnts[i].Y)));
                if (dRadius < dRadiusMin)
                {
                    dRadiusMin = dRadius;
                }
            }
            if (dRadiusMin < 0.00001)
            {
                return true;
            }

            return false;
        }
    }
}
