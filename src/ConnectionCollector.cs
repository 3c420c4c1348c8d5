/*
 * Gathers IDisposable subscriptions so DisconnectAll can dispose every one in a single call, after
 * which the list is empty and reusable.
 */
using System;
using UniRx;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionCollector
{
	List<IDisposable>  connections = new List<IDisposable>();

	public IDisposable add {set{Add (value);}}

	public void Add(IDisposable connection)
	{
		connections.Add (connection);
	}

	public void DisconnectAll()
	{
		foreach(IDisposable disposable in connections)
		{
			disposable.Dispose ();
		}

		connections.Clear ();
	}
}
