/*
 * Exposes one ServerConnectionHandler, assigned in the scene, through a singleton.
 */
using UnityEngine;

namespace LORBEVIA {
	public class CommonServerConnectionHandler : SingletonMonoBehaviour<CommonServerConnectionHandler> {
		[SerializeField] private ServerConnectionHandler handler;
		public ServerConnectionHandler Handler { get { return handler; } }
	}
}
