/*
 * Springs a UIPanel's transform toward TargetPosition each frame using unscaled
 * RealTime.DeltaTime. It shifts clipOffset against each step so the clipping region moves opposite
 * to the transform, and it refreshes any UIScrollView scrollbars. Begin reuses or adds the
 * component, resets its state and enables it. On arrival it snaps to the target, disables itself
 * and raises OnFinished.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("NGUI/Internal/Spring Panel")]
public class SpringPanel : MonoBehaviour {
	public delegate void FinishedHandler();
		public static SpringPanel Current;
		public SpringPanel.FinishedHandler OnFinished;
		private UIPanel panel;
		private Transform cachedTransform;
		public Vector3 TargetPosition = Vector3.zero;
		public float Strength = 10f;
		private float threshold;
		private UIScrollView scrollView;
		private void Start() {
			this.panel = base.GetComponent<UIPanel>();
			this.scrollView = base.GetComponent<UIScrollView>();
			this.cachedTransform = base.transform;
		}

		private void Update() {
			this.AdvanceTowardsPosition();
		}

		protected virtual void AdvanceTowardsPosition() {
			float deltaTime = RealTime.DeltaTime;

			// A threshold of zero means it has not yet been computed for this move, since Begin
			// resets it to zero.
			if (this.threshold == 0f) {
				this.threshold = (this.TargetPosition - this.cachedTransform.localPosition).magnitude * 0.005f;
				this.threshold = Mathf.Max(this.threshold, 0.00001f);
				// The snap distance is 0.5% of the starting distance, floored at 0.00001, and
				// squared to compare against sqrMagnitude. A distance of 200 gives 1, so the panel
				// snaps once it is within 1 unit.
				this.threshold *= this.threshold;
			}
			bool flag = false;
			Vector3 localPosition = this.cachedTransform.localPosition;
			Vector3 vector = WidgetBounds.SpringLerp(this.cachedTransform.localPosition, this.TargetPosition, this.Strength, deltaTime);
			if (this.threshold >= (vector - this.TargetPosition).sqrMagnitude) {
				vector = this.TargetPosition;
				this.enabled = false;
				flag = true;
			}
			this.cachedTransform.localPosition = vector;
			Vector3 vector2 = vector - localPosition;
			Vector2 clipOffset = this.panel.clipOffset;
			clipOffset.x -= vector2.x;
			clipOffset.y -= vector2.y;
			this.panel.clipOffset = clipOffset;
			if (this.scrollView != null) {
				this.scrollView.UpdateScrollbars(false);
			}
			if (flag && this.OnFinished != null) {
				// Current is set only while the callback runs, so a handler can tell which panel
				// finished.
				SpringPanel.Current = this;
				this.OnFinished();
				SpringPanel.Current = null;
			}
		}

		public static SpringPanel Begin(GameObject go, Vector3 position, float strength) {
			SpringPanel springPanel = go.GetComponent<SpringPanel>();
			if (springPanel == null) {
				springPanel = go.AddComponent<SpringPanel>();
			}
			springPanel.TargetPosition = position;
			springPanel.Strength = strength;
			// Any earlier OnFinished is cleared, so callers must assign it after calling Begin.
			springPanel.OnFinished = null;
			springPanel.threshold = 0f;
			springPanel.enabled = true;
			return springPanel;
		}
	}
