using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Flies its object from a board piece to an objective tile along a curve, and tells when it
    /// has arrived.
    /// </summary>
    public class ObjectiveSplineController : MonoBehaviour
    {
        Vector3 _start;
        Vector3 _control;
        Vector3 _end;
        float _duration;
        float _time;

        public bool IsEndReached { get; private set; }

        /// <summary>
        /// curvature bends the path sideways by that share of its length (negative: the other
        /// way).
        /// </summary>
        public void Init(Vector3 from, Vector3 to, float curvature, float duration)
        {
            _start = from;
            _end = to;
            Vector3 along = to - from;
            Vector3 normal = new Vector3(-along.y, along.x, 0f);
            _control = (from + to) * 0.5f + normal * curvature;
            _duration = Mathf.Max(0.01f, duration);
            _time = 0f;
            IsEndReached = false;
            transform.position = from;
        }

        void Update()
        {
            if (IsEndReached)
            {
                return;
            }

            _time += Time.deltaTime;
            float t = Mathf.Clamp01(_time / _duration);
            float u = 1f - t;
            transform.position = _start * (u * u) + _control * (2f * u * t) + _end * (t * t);
            if (t >= 1f)
            {
                IsEndReached = true;
                Destroy(gameObject, 0.1f);
            }
        }
    }
}
