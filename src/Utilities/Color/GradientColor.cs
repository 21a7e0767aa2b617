using System;
using System.Collections.Generic;

namespace Utilities.Color
{
    /// <summary>
    /// A colour stop: the colour at a position from 0 to 1.
    /// </summary>
    [Serializable]
    public class InterpolationColor
    {
        internal readonly System.Drawing.Color color;
        internal readonly float position;

        public InterpolationColor(System.Drawing.Color color, float position)
        {
            this.color = color;
            this.position = position;
        }
    }

    /// <summary>
    /// A colour gradient through stops added in increasing position.
    /// </summary>
    [Serializable]
    public class GradientColor : List<InterpolationColor>
    {
        public GradientColor Clone()
        {
            GradientColor gradient = new GradientColor();
            gradient.AddRange(this);
            return gradient;
        }

        /// <summary>
        /// The colour at position, interpolated linearly between the stops around it; before
        /// the first stop or past the last one, that stop's colour.
        /// </summary>
        public System.Drawing.Color InterpolateColor(float position)
        {
            if (Count == 0)
            {
                return System.Drawing.Color.Empty;
            }
            if (position <= this[0].position)
            {
                return this[0].color;
            }
            for (int i = 1; i < Count; i++)
            {
                InterpolationColor low = this[i - 1];
                InterpolationColor high = this[i];
                if (position <= high.position)
                {
                    float f = (position - low.position) / (high.position - low.position);
                    return System.Drawing.Color.FromArgb(
                        (int)Math.Round(low.color.A + (high.color.A - low.color.A) * f),
                        (int)Math.Round(low.color.R + (high.color.R - low.color.R) * f),
                        (int)Math.Round(low.color.G + (high.color.G - low.color.G) * f),
                        (int)Math.Round(low.color.B + (high.color.B - low.color.B) * f));
                }
            }
            return this[Count - 1].color;
        }

        /// <summary>
        /// True when other has the same stops, colour and position, in the same order.
        /// </summary>
        public bool Equals(GradientColor other)
        {
            if (other == null || other.Count != Count)
            {
                return false;
            }
            for (int i = 0; i < Count; i++)
            {
                if (this[i].color.ToArgb() != other[i].color.ToArgb() || this[i].position != other[i].position)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
