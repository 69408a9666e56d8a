using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace TalreNo.Legacy
{
    /// <summary>
    /// A path sampled by a weight across Elements: weight 0 gives the first element and weight 1
    /// the last. At least one element is needed.
    /// </summary>
    public class DiagramPath
    {

        #region Properties, Fields

        /// <summary>
        /// The path's string identifier.
        /// </summary>
        public string PathName { get; set; }
        /// <summary>
        /// Position elements, corresponding to <see cref="Tangents"/> 
        /// via sequential indices.
        /// </summary>
        public List<Vector3> Elements { get; set; }
        /// <summary>
        /// Vectors that foretell the position right before the given
        /// corresponding element.
        /// </summary>
        public List<Vector3> Tangents { get; set; }

        /// <summary>
        /// The direction of movement that will be taken.
        /// </summary>
        public DiagramPathDirection Direction { get; set; }
        /// <summary>
        /// The method of constructing a path between positions.
        /// </summary>
        public DiagramPathInterpolation Interpolation { get; set; }
        /// <summary>
        /// The last position that was retrieved by path.
        /// </summary>
        public Vector3 LastPosition { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an empty instance of the Path class.
        /// </summary>
        public DiagramPath() : this(DiagramPathDirection.Forward, DiagramPathInterpolation.SmoothStep) 
        {
        }

        /// <summary>
        /// Initializes a empty instance of the path class.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="interpolation"></param>
        public DiagramPath(DiagramPathDirection direction, DiagramPathInterpolation interpolation)
        {
            this.Direction = direction;
            this.Interpolation = interpolation;

            this.LastPosition = Vector3.Zero;

            this.Elements = new List<Vector3>();
            this.Tangents = new List<Vector3>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the position along the path between elements.
        /// </summary>
        /// <param name="weight"></param>
        /// <param name="interpolation"></param>
        /// <returns></returns>
        public Vector3 GetPosition(double weight, DiagramPathInterpolation interpolation)
        {
            // Swaps in the given interpolation for one call and restores the path's own setting
            // afterwards; LastPosition is still updated.
            DiagramPathInterpolation temp = this.Interpolation;
            this.Interpolation = interpolation;

            Vector3 result = this.GetPosition(weight);
            this.Interpolation = temp;

            return result;
        }

        /// <summary>
        /// Returns the position along the path between elements.
        /// </summary>
        /// <param name="weight"></param>
        /// <returns></returns>
        public Vector3 GetPosition(double weight)
        {
            // Backward mirrors the weight: 0.25 is sampled as 0.75.
            double newWeight = (this.Direction == DiagramPathDirection.Forward ? 
                                weight : 1 - weight);

            // Confine resulting index
            double exactIndex = (this.Elements.Count - 1) * newWeight;
            // With 5 elements and weight 0.6, exactIndex = 4 × 0.6 = 2.4, so index1 = 2, index2 = 3
            // and t = 0.4. At weight 1, exactIndex = 4, index2 wraps to 0 and t = 0, giving the
            // last element.
            int index1 = (int)exactIndex;
            int index2 = (index1 + 1 < this.Elements.Count) ? index1 + 1 : 0;
            double t = exactIndex - index1;

            // Roll-over if needed
            int trueIndex1 = index1, trueIndex2 = index2;
            // These fix an index that is off by at most one length. The cast truncates toward
            // zero, so a weight just below 0 gives index1 0 with a negative t.
            if (!(index1 < this.Elements.Count))
                trueIndex1 = index1 - this.Elements.Count;
            if (index1 < 0)
                trueIndex1 = this.Elements.Count + index1;

            if (!(index2 < this.Elements.Count))
                trueIndex2 = index2 - this.Elements.Count;
            if (index2 < 0)
                trueIndex2 = this.Elements.Count + index2;

            // Get Vertices
            Vector3 p1 = this.Elements[trueIndex1],
                    p2 = this.Elements[trueIndex2];

            // Missing tangents count as zero; with both zero, Hermite gives the same curve as
            // SmoothStep.
            Vector3 t1 = ((trueIndex1 < this.Tangents.Count) ?
                          this.Tangents[trueIndex1] : Vector3.Zero);
            Vector3 t2 = ((trueIndex2 < this.Tangents.Count) ?
                          this.Tangents[trueIndex2] : Vector3.Zero);

            // Interpolate result
            switch (this.Interpolation)
            {
                case DiagramPathInterpolation.Linear:
                    return (this.LastPosition = Vector3.Lerp(p1, p2, (float)t));
                case DiagramPathInterpolation.SmoothStep:
                    return (this.LastPosition = Vector3.SmoothStep(p1, p2, (float)t));
                case DiagramPathInterpolation.Hermite:
                    return (this.LastPosition = Vector3.Hermite(p1, t1, p2, t2, (float)t));
                default:
                    // Values outside the enum fall back to linear.
                    return (this.LastPosition = Vector3.Lerp(p1, p2, (float)t));
            }
        }

        /// <summary>
        /// Generates tangents to use in Hermite interpolation.
        /// </summary>
        public void GenerateTangents()
        {
            // Replaces any earlier set, so the tangents follow the current elements. Each tangent
            // is the negated step to the next element, wrapping at the end: elements (0,0,0),
            // (1,0,0) give (-1,0,0) and (1,0,0).
            this.Tangents.Clear();
            for (int i = 0; i < this.Elements.Count; i++)
            {
                Vector3 vertex1 = this.Elements[i];
                Vector3 vertex2 = this.Elements[(i + 1 < this.Elements.Count) ? i + 1 : 0];

                this.Tangents.Add(Vector3.Negate((vertex2 - vertex1)));
            }
        }

        #endregion
    }
}
