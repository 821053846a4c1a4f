using UnityEngine;

namespace Dratetix{
	public class Accessory : MonoBehaviour, ICachable
	{
		protected bool active;
		protected bool initialized;
		protected AccessoryDesc desc;
		protected Transform sinkTr;
		
		/// <summary>
		/// アクティブ状態かどうか
		/// </summary>
		public bool IsActive{
			get{ return active;}
		}
		
		/// <summary>
		/// アクティブステータスをセット。inactiveでセットされたらGOごと非アクティブなようにする
		/// </summary>
		/// <param name='active'>
		/// Active.
		/// </param>
		public void setActive( bool active )
		{
			this.active = active;
			gameObject.SetActive( active );
		}
		
		/// <summary>
		/// 読み込んで紐づける前の状態に戻す
		/// </summary>
		public void reset()
		{
			// Only the first reset calls initialize, which keeps the object across scene loads.
			if (!initialized) initialize();
			detach();
			// Bypasses setActive, so the active flag is set separately below.
			gameObject.SetActive (false);
			active = false;
		}
		
		/// <summary>
		/// アクセサリのID
		/// </summary>
		public int AccessoryId{
			get{ return desc.id; }
		}
		
		/// <summary>
		/// 設定Descriptionをセットする
		/// </summary>
		public void setDesc( AccessoryDesc desc ){
			this.desc = desc;
		}
		
		/// <summary>
		/// 非装着時のシンクする時のTransform。
		/// </summary>
		public void setSink( Transform sink ){
			sinkTr = sink;
		}
		
		/// <summary>
		/// 親GameObjectにくっ付けたりする
		/// </summary>
		public void attachTo( Transform anchor ){
			// desc must be set before attaching; offset, rotation and scale are relative to the
			// anchor.
			transform.parent = anchor;
			transform.localPosition = desc.offset;
			transform.localRotation = desc.rotation;
			transform.localScale = desc.scale;
		}
		
		
		/// <summary>
		/// 装着してるのを解除する。シンクの子にして原点に置く。
		/// </summary>
		public void detach(){
			transform.parent = sinkTr;
			// World position, not local, so the accessory sits at the world origin wherever the
			// sink is.
			transform.position = Vector3.zero;
		}
		

		/// <summary>
		/// The name of the accessory.
		/// </summary>
		public string getName()
		{
			return desc.name;
		}
		
		/// <summary>
		/// 初期化する。シーン遷移で破棄されないようにする。
		/// </summary>
		private void initialize(){
			DontDestroyOnLoad( gameObject );
			initialized = true;
		}
	}
}
