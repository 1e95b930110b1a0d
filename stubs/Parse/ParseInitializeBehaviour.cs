// Stand-in for Parse.ParseInitializeBehaviour (Parse Unity SDK): the scene component that initialises Parse with the app keys.
using UnityEngine;

namespace Parse
{
	public class ParseInitializeBehaviour : MonoBehaviour
	{
		public string applicationID;
		public string dotnetKey;

		/// <summary>Hands the keys to the in-memory ParseStore (recorded only; they do not change Offline).</summary>
		public virtual void Awake() {
			ParseStore.Initialize(applicationID, dotnetKey);
		}
	}
}
