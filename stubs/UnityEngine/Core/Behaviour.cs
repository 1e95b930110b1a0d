// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled or disabled
// (OnEnable/OnDisable run when that changes on an active object; disabled behaviours get no Update).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				EngineHost.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled {
			get { return enabledFlag && !ReferenceEquals(owner, null) && owner.activeInHierarchy; }
		}
	}
}
