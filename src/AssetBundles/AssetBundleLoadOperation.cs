/*
 * Lets bundle load operations run as Unity coroutines: each operation is an IEnumerator whose
 * MoveNext reports that it isn't done yet. The simulation variant wraps an object already in hand
 * and is finished immediately.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract 	bool Update ();
		public abstract 	bool IsDone ();

		public 				object 	Current 	{ get { return null; } }
		/// <summary>
		/// A coroutine yielding an operation resumes once this returns false, that is, once IsDone
		/// is true.
		/// </summary>
		public 				bool 	MoveNext() 	{ return !IsDone (); }
		public 				void 	Reset() 	{}
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T	GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object						m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}
	}
}
