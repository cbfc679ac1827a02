using System.Collections.Generic;
using UnityEngine;

namespace Velocity.Code.Util
{
    /// <summary>
    /// Moves this transform along a polyline at constant speed, measured as distance travelled
    /// rather than per-point steps.
    /// </summary>
    public class ParticlePathTraverser : MonoBehaviour
    {
        [Header("Movement Settings")]
        [SerializeField] private float _speed = 5f;
        [SerializeField] private bool _loop = true;

        [Header("Path Options")]
        [SerializeField] private int _startIndex = 0;
        /// <summary>
        /// Any negative value means the last point; larger values are clamped to the last point.
        /// </summary>
        [SerializeField] private int _endIndex = -1; // -1 means use all remaining points

        [Header("Debug")]
        [SerializeField] private bool _drawPath = false;
        [SerializeField] private Color _pathColor = Color.yellow;

        // Runtime variables
        private List<Vector3> _pathPoints;
        private float _currentDistance = 0f;
        private int _currentSegment = 0;
        private bool _isTraversing = false;
        /// <summary>
        /// Entry i is the path length from point 0 to point i, so entry 0 is 0 and the last entry
        /// equals _totalPathLength.
        /// </summary>
        private float[] _cumulativeDistances;
        private float _totalPathLength;

        // Events
        public System.Action OnPathCompleted;
        public System.Action<float> OnProgressChanged;

        private void Update()
        {
            // Call every frame and check if Run has been called before traversing
            if (_isTraversing && _pathPoints != null && _pathPoints.Count > 1)
            {
                UpdateMovement();
            }
        }

        /// <summary>
        /// Starts traversing the provided path points
        /// </summary>
        /// <param name="pathPoints">List of Vector3 points representing the path</param>
        public void Run(List<Vector3> pathPoints)
        {
            // Fewer than two points leaves the previous path and state untouched.
            if (pathPoints == null || pathPoints.Count < 2)
            {
                Debug.LogError("Need at least 2 points to traverse!");
                return;
            }

            // Create a copy of the path points
            var previousPoints = _pathPoints;
            _pathPoints = new List<Vector3>(pathPoints);

            // Apply index filtering
            ApplyIndexFiltering();

            // The indices may leave fewer than two points; then the previous path stays too.
            if (_pathPoints.Count < 2)
            {
                Debug.LogError("Need at least 2 points to traverse!");
                _pathPoints = previousPoints;
                return;
            }

            // Calculate cumulative distances for smooth movement
            CalculateCumulativeDistances();

            // Reset state and start traversing
            _currentDistance = 0f;
            // Reset before positioning so UpdatePosition scans forward from the first segment.
            _currentSegment = 0;
            _isTraversing = true;

            // Set initial position
            transform.position = _pathPoints[0];
        }

        /// <summary>
        /// Updates the path points while maintaining current progress if possible
        /// </summary>
        /// <param name="newPathPoints">New path points</param>
        public void UpdatePointData(List<Vector3> newPathPoints)
        {
            if (newPathPoints == null || newPathPoints.Count < 2)
            {
                Debug.LogError("Need at least 2 points to update!");
                return;
            }

            // Store current state
            // A paused path is carried over too, so that Resume goes on along the new one.
            bool hadPath = _cumulativeDistances != null;
            // Captured before the path is replaced so the nearest new point can be found.
            Vector3 currentPosition = transform.position;
            float currentProgress = 0f;

            if (_totalPathLength > 0f)
            {
                currentProgress = _currentDistance / _totalPathLength;
            }

            // Update path
            var previousPoints = _pathPoints;
            _pathPoints = new List<Vector3>(newPathPoints);
            ApplyIndexFiltering();

            if (_pathPoints.Count < 2)
            {
                Debug.LogError("Need at least 2 points to update!");
                _pathPoints = previousPoints;
                return;
            }

            CalculateCumulativeDistances();

            if (hadPath)
            {
                // Compares the unfiltered input count with the filtered count, so this branch runs
                // only when filtering removed nothing.
                if (newPathPoints.Count == _pathPoints.Count)
                {
                    // Find the closest point on the new path to current position
                    int closestIndex = FindClosestPointIndex(currentPosition);

                    // Set new state based on closest point
                    _currentSegment = Mathf.Max(0, closestIndex);
                    // Snaps to the start of the nearest point's segment; progress within that
                    // segment is dropped.
                    _currentDistance = _currentSegment < _cumulativeDistances.Length
                        ? _cumulativeDistances[_currentSegment]
                        : 0f;
                }
                else
                {
                    // Otherwise maintain progress
                    _currentDistance = currentProgress * _totalPathLength;
                    _currentSegment = 0;

                    // Picks the first segment whose end is at or beyond the distance; if none
                    // matches it stays 0 and UpdatePosition scans forward.
                    for (int i = 0; i < _cumulativeDistances.Length - 1; i++)
                    {
                        if (_currentDistance <= _cumulativeDistances[i + 1])
                        {
                            _currentSegment = i;
                            break;
                        }
                    }
                }

                UpdatePosition();
            }
        }

        /// <summary>
        /// Stops traversing
        /// </summary>
        public void Stop()
        {
            // Stop and Pause differ in name only; both keep distance, so Resume continues from the
            // same point.
            _isTraversing = false;
        }

        /// <summary>
        /// Pauses traversal without resetting
        /// </summary>
        public void Pause()
        {
            _isTraversing = false;
        }

        /// <summary>
        /// Resumes traversal if paused
        /// </summary>
        public void Resume()
        {
            if (_pathPoints != null && _pathPoints.Count > 1)
            {
                _isTraversing = true;
            }
        }

        /// <summary>
        /// Gets the current progress as a normalized value (0-1)
        /// </summary>
        public float CurrentProgress => _totalPathLength > 0f ? _currentDistance / _totalPathLength : 0f;

        /// <summary>
        /// Checks if currently traversing
        /// </summary>
        public bool IsTraversing => _isTraversing;

        /// <summary>
        /// Gets the total path length
        /// </summary>
        public float TotalPathLength => _totalPathLength;

        /// <summary>
        /// Gets the current segment index
        /// </summary>
        public int CurrentSegment => _currentSegment;

        /// <summary>
        /// Gets the number of points in the current path
        /// </summary>
        public int TotalPoints => _pathPoints?.Count ?? 0;

        /// <summary>
        /// Gets the current world position
        /// </summary>
        public Vector3 CurrentPosition => transform.position;

        /// <summary>
        /// Sets the progress to a specific normalized value (0-1)
        /// </summary>
        /// <param name="normalizedProgress">Progress value between 0 and 1</param>
        public void SetProgress(float normalizedProgress)
        {
            if (_pathPoints == null || _cumulativeDistances == null)
                return;

            // Out-of-range input is clamped: 1.4 becomes 1, the path end.
            normalizedProgress = Mathf.Clamp01(normalizedProgress);
            _currentDistance = normalizedProgress * _totalPathLength;

            // Find corresponding segment
            _currentSegment = 0;
            for (int i = 0; i < _cumulativeDistances.Length - 1; i++)
            {
                if (_currentDistance <= _cumulativeDistances[i + 1])
                {
                    _currentSegment = i;
                    break;
                }
            }

            UpdatePosition();
        }

        /// <summary>
        /// Applies the start and end index filtering to the path points
        /// </summary>
        private void ApplyIndexFiltering()
        {
            // Filtering uses the serialized indices each call, so changing them affects only the
            // next Run or UpdatePointData.
            if (_pathPoints == null || _pathPoints.Count == 0)
                return;

            // Ensure valid start index
            int actualStart = Mathf.Max(0, _startIndex);
            // Example: 10 points, start 2, end -1 gives points 2..9, eight points.
            int actualEnd = _endIndex < 0 ? _pathPoints.Count - 1 : Mathf.Min(_endIndex, _pathPoints.Count - 1);

            // Extract the subset of points
            if (actualStart < _pathPoints.Count && actualEnd >= actualStart)
            {
                var filteredPoints = _pathPoints.GetRange(
                    actualStart,
                    actualEnd - actualStart + 1
                );

                _pathPoints = filteredPoints;
            }
        }

        /// <summary>
        /// Calculates cumulative distances from start to each point
        /// </summary>
        private void CalculateCumulativeDistances()
        {
            // Skipped for fewer than two points, leaving the old distances and length in place.
            if (_pathPoints == null || _pathPoints.Count < 2)
                return;

            _cumulativeDistances = new float[_pathPoints.Count];
            _cumulativeDistances[0] = 0f;

            for (int i = 1; i < _pathPoints.Count; i++)
            {
                // Duplicate consecutive points add a zero-length segment, which UpdatePosition
                // handles with t = 0.
                float segmentDistance = Vector3.Distance(_pathPoints[i - 1], _pathPoints[i]);
                _cumulativeDistances[i] = _cumulativeDistances[i - 1] + segmentDistance;
            }

            _totalPathLength = _cumulativeDistances[_cumulativeDistances.Length - 1];
        }

        /// <summary>
        /// Finds the index of the closest point on the path to given position
        /// </summary>
        private int FindClosestPointIndex(Vector3 position)
        {
            if (_pathPoints == null || _pathPoints.Count == 0)
                return 0;

            int closestIndex = 0;
            float closestDistance = Vector3.Distance(position, _pathPoints[0]);

            for (int i = 1; i < _pathPoints.Count; i++)
            {
                float distance = Vector3.Distance(position, _pathPoints[i]);
                // Strict comparison keeps the earliest index on ties.
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
            }

            return closestIndex;
        }

        /// <summary>
        /// Updates movement along the path each frame
        /// </summary>
        private void UpdateMovement()
        {
            // Update distance based on speed and time
            _currentDistance += _speed * Time.deltaTime;

            // Check for path completion
            if (_currentDistance >= _totalPathLength)
            {
                // Looping jumps straight back to the start; overshoot past the end is discarded.
                if (_loop)
                {
                    _currentDistance = 0f;
                    _currentSegment = 0;
                }
                else
                {
                    _currentDistance = _totalPathLength;
                    _isTraversing = false;
                    // Fires once; traversal stops, so later frames do not call it again.
                    OnPathCompleted?.Invoke();
                }
            }

            // Update position
            UpdatePosition();

            // Fire progress event
            float progress = _totalPathLength > 0f ? _currentDistance / _totalPathLength : 0f;
            // Fires every moving frame, including the frame that completes or wraps.
            OnProgressChanged?.Invoke(progress);
        }

        /// <summary>
        /// Updates the transform position based on current distance
        /// </summary>
        private void UpdatePosition()
        {
            if (_pathPoints == null || _pathPoints.Count < 2)
                return;

            // Find current segment
            while (_currentSegment < _cumulativeDistances.Length - 1 &&
                   _currentDistance > _cumulativeDistances[_currentSegment + 1])
            {
                _currentSegment++;
            }

            // Clamp segment index
            _currentSegment = Mathf.Clamp(_currentSegment, 0, _pathPoints.Count - 2);

            // Interpolate position within segment
            float segmentStart = _cumulativeDistances[_currentSegment];
            float segmentEnd = _cumulativeDistances[_currentSegment + 1];
            float segmentLength = segmentEnd - segmentStart;
            // Example: segment from 4 to 10 with distance 7 gives t = 0.5.
            float t = segmentLength > 0f ? (_currentDistance - segmentStart) / segmentLength : 0f;
            t = Mathf.Clamp01(t);

            Vector3 startPoint = _pathPoints[_currentSegment];
            Vector3 endPoint = _pathPoints[_currentSegment + 1];
            Vector3 currentPosition = Vector3.Lerp(startPoint, endPoint, t);

            // Update transform
            transform.position = currentPosition;

            // Look towards movement direction
            Vector3 direction = (endPoint - startPoint).normalized;
            if (direction != Vector3.zero)
            {
                // Turns a fraction of the way per frame, so facing eases toward the segment
                // direction and lags on sharp turns.
                transform.rotation = Quaternion.Lerp(
                    transform.rotation,
                    Quaternion.LookRotation(direction),
                    Time.deltaTime
                );
            }
        }

        /// <summary>
        /// Draws the path in the editor for debugging
        /// </summary>
        private void OnDrawGizmos()
        {
            // Draws only after a path has been given, so nothing shows in edit mode before Run.
            if (_drawPath && _pathPoints != null && _pathPoints.Count > 1)
            {
                Gizmos.color = _pathColor;

                for (int i = 0; i < _pathPoints.Count - 1; i++)
                {
                    Gizmos.DrawLine(_pathPoints[i], _pathPoints[i + 1]);
                }

                // Draw current position if traversing
                if (_isTraversing)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawSphere(transform.position, 0.1f);
                }

                // Draw start and end points
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(_pathPoints[0], 0.15f);
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(_pathPoints[_pathPoints.Count - 1], 0.15f);
            }
        }
    }
}
