/*
 * Keeps one boolean, exposed as LoadingShown, on a PersistentSingleton instance.
 */
using UnityEngine;

namespace Dratetix
{
	public class TitleState : PersistentSingleton<TitleState> 
	{
		protected bool loadingShown;

		public bool LoadingShown
		{
			get
			{
				return loadingShown;
			}
			set
			{
				loadingShown = value;
			}
		}
	}
}
