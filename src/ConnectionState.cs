/*
 * Lists the phases of a connection: idle, requesting, succeeded or failed.
 */
using UnityEngine;


namespace LORBEVIA
{
	public enum ConnectionState
	{
		Idle,
		Request,
		Success,
		Error,
	}
}
