// Stand-in for DOTween's DG.Tweening.Plugins.Core.PathCore.Path: the waypoints, followed in straight lines at even speed.
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
	public class Path
	{
		internal Vector3[] wps;
		float[] _lengths;
		float _length;

		internal Path(Vector3[] waypoints) {
			wps = waypoints;
		}

		// Sets the start point before the waypoints and measures the legs.
		internal void Begin(Vector3 from) {
			Vector3[] points = new Vector3[wps.Length + 1];
			points[0] = from;
			wps.CopyTo(points, 1);
			wps = points;
			_lengths = new float[wps.Length - 1];
			_length = 0f;
			for (int i = 0; i < _lengths.Length; i++) {
				_lengths[i] = Vector3.Distance(wps[i], wps[i + 1]);
				_length += _lengths[i];
			}
		}

		internal Vector3 GetPoint(float t) {
			float d = t * _length;
			for (int i = 0; i < _lengths.Length; i++) {
				if (d <= _lengths[i] && _lengths[i] > 0f) return wps[i] + (wps[i + 1] - wps[i]) * (d / _lengths[i]);
				d -= _lengths[i];
			}
			return wps[wps.Length - 1];
		}
	}
}
