// Stand-in for the XNA Framework 3.1: keyed value curves (real evaluation).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A value that changes with position, given by keys; outside the keys it follows the loop types.
    /// </summary>
    public class Curve
    {
        private readonly CurveKeyCollection keys = new CurveKeyCollection();

        public CurveKeyCollection Keys
        {
            get { return keys; }
        }

        public CurveLoopType PreLoop { get; set; }

        public CurveLoopType PostLoop { get; set; }

        /// <summary>
        /// The value at a position. Between two keys the value eases smoothly from one to the next
        /// (cubic Hermite with flat tangents: 3t² - 2t³); Cycle repeats the keyed span.
        /// </summary>
        public float Evaluate(float position)
        {
            List<CurveKey> list = keys.List;
            if (list.Count == 0)
            {
                return 0f;
            }
            CurveKey first = list[0];
            CurveKey last = list[list.Count - 1];
            float span = last.Position - first.Position;
            if (position < first.Position || position > last.Position)
            {
                CurveLoopType loop = position < first.Position ? PreLoop : PostLoop;
                if (loop != CurveLoopType.Cycle || span <= 0f)
                {
                    return position < first.Position ? first.Value : last.Value;
                }
                float offset = (position - first.Position) % span;
                position = first.Position + (offset < 0f ? offset + span : offset);
            }
            for (int i = 1; i < list.Count; i++)
            {
                CurveKey next = list[i];
                if (position <= next.Position)
                {
                    CurveKey previous = list[i - 1];
                    float length = next.Position - previous.Position;
                    float t = length > 0f ? (position - previous.Position) / length : 1f;
                    return previous.Value + (next.Value - previous.Value) * t * t * (3f - 2f * t);
                }
            }
            return last.Value;
        }
    }

    /// <summary>
    /// One key of a curve: the value at a position.
    /// </summary>
    public class CurveKey
    {
        public CurveKey(float position, float value)
        {
            Position = position;
            Value = value;
        }

        public float Position { get; }

        public float Value { get; }
    }

    /// <summary>
    /// The keys of a curve, kept in order of position.
    /// </summary>
    public class CurveKeyCollection
    {
        internal readonly List<CurveKey> List = new List<CurveKey>();

        /// <summary>
        /// Adds a key after the keys whose position is not greater.
        /// </summary>
        public void Add(CurveKey item)
        {
            int index = List.FindLastIndex(k => k.Position <= item.Position) + 1;
            List.Insert(index, item);
        }
    }

    /// <summary>
    /// What a curve does outside its keys.
    /// </summary>
    public enum CurveLoopType
    {
        Constant,
        Cycle
    }
}
