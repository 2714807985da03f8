// Stand-in for Unity's Android Java bridge (AndroidJavaObject / AndroidJavaClass). There is no Java
// side here: objects accept every call and do nothing, and GetStatic gives a new bridge object (or
// the type's default). The one Java class the game needs an answer from, the OneStore payment
// adapter, is played by OneStoreAdapter (OneStore.cs).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;
		readonly OneStoreAdapter m_OneStore;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			if (className == OneStoreAdapter.ClassName)
				m_OneStore = new OneStoreAdapter(args);
		}

		public void Call(string methodName, params object[] args)
		{
			if (m_OneStore != null)
				m_OneStore.Call(methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName);
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
