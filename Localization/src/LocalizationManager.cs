using System;
using System.Collections.Generic;

namespace Localization
{
	/// <summary>
	/// Methods and properties used for localization back-end
	/// Description: This class should not be instantiated
	/// by the developer
	/// </summary>
	internal static class LocalizationManager
	{
		/// <summary>
		/// Holds all object's id and action
		/// that should be executed when window.
		/// IsLoaded event is called
		/// </summary>
		private static readonly Dictionary<int, Action> Actions = new Dictionary<int, Action>();

		/// <summary>
		/// Add action to 'Actions' collection
		/// </summary>
		/// <param name="obj">Target Object</param>
		/// <param name="action">Action to execute</param>
		public static void AddHandler(object obj, Action action)
		{
			int id = obj.GetHashCode();
			Action existing;
			Actions.TryGetValue(id, out existing);
			Actions[id] = existing + action;
		}

		/// <summary>
		/// Try to execute an action, if any
		/// </summary>
		/// <param name="obj">Target Object</param>
		public static void TryExecuteAction(object obj)
		{
			int id = obj.GetHashCode();
			if (Actions.ContainsKey(id))
			{
				Actions[id]();
				Actions.Remove(id);
			}
		}
	} // ===========================================================
}
