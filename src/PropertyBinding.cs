/*
 * Copies a value between two PropertyReference endpoints, either on Update, LateUpdate or
 * FixedUpdate as UpdateMode selects, or only on demand in Manual mode. Start always syncs once,
 * then disables the component when Manual, so later syncs come only from explicit UpdateTarget
 * calls such as the context menu item. In Both mode, lastValue remembers the last value pushed so
 * the side that changed can be copied to the other.
 */
using System;
using UnityEngine;
using Object = System.Object;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Internal/Property Binding")]
public class PropertyBinding : MonoBehaviour {
	public enum UpdateTiming {
			Manual = 0,
			OnUpdate = 1,
			OnLateUpdate = 2,
			OnFixedUpdate = 3,

	}
		public enum SyncDirection {
			ToTarget = 0,
			ToSource = 1,
			Both = 2,

	}
		public PropertyReference SourceProperty;
		public PropertyReference TargetProperty;
		public PropertyBinding.SyncDirection Direction;
		private object lastValue;
		public PropertyBinding.UpdateTiming UpdateMode = PropertyBinding.UpdateTiming.OnUpdate;
		public bool ShouldUpdate = true;
		private void Start() {
			UpdateTarget();
			if (this.UpdateMode == PropertyBinding.UpdateTiming.Manual) {
				this.enabled = false;
			}
		}

		private void Update() {
			if (this.UpdateMode == PropertyBinding.UpdateTiming.OnUpdate) {
				this.UpdateTarget();
			}
		}

		private void LateUpdate() {
			if (this.UpdateMode == PropertyBinding.UpdateTiming.OnLateUpdate) {
				this.UpdateTarget();
			}
		}

		private void FixedUpdate() {
			if (this.UpdateMode == PropertyBinding.UpdateTiming.OnFixedUpdate) {
				this.UpdateTarget();
			}
		}

		/// <summary>
		/// Runs after inspector edits and calls Reset on each reference that is assigned.
		/// </summary>
		private void OnValidate() {
			if (this.SourceProperty != null) {
				this.SourceProperty.Reset();
			}
			if (this.TargetProperty != null) {
				this.TargetProperty.Reset();
			}
		}

		[ContextMenu("Update Now")]
		public void UpdateTarget() {
			// Nothing happens unless both references are assigned and both report isValid.
			if (this.SourceProperty != null && this.TargetProperty != null && this.SourceProperty.isValid && this.TargetProperty.isValid) {
				if (this.Direction == SyncDirection.ToTarget) {
					this.TargetProperty.Set(this.SourceProperty.Get());
				} else if (this.Direction == PropertyBinding.SyncDirection.ToSource) {
					this.SourceProperty.Set(this.TargetProperty.Get());
				} else if (this.SourceProperty.GetPropertyType() == this.TargetProperty.GetPropertyType()) {
					Object @object = this.SourceProperty.Get();
					// The source wins. A null lastValue (the first call) or a changed source value
					// is pushed to the target. Only an unchanged source lets the target flow back:
					// with lastValue 3, source 3 and target 5, lastValue becomes 5 and the source
					// is set to 5.
					if (this.lastValue == null || !this.lastValue.Equals(@object)) {
						this.lastValue = @object;
						this.TargetProperty.Set(@object);
					} else {
						@object = this.TargetProperty.Get();
						if (!this.lastValue.Equals(@object)) {
							this.lastValue = @object;
							this.SourceProperty.Set(@object);
						}
					}
				}
			}
		}
	}
