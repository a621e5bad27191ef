using System;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Net;

namespace Y2
{
	/// <summary>
	/// メイン画面で切り替える画面を表現する基本クラス
	/// </summary>
	public abstract class ViewBase : UserControl
	{

		public abstract void RefreshList();
		public abstract void JumpTop();
		public abstract void JumpEnd();
		public abstract void Jump(int no);

		public abstract void OnSearchItem(string keyword, bool bIncremental, bool bTop, bool bAsc);

		public abstract bool CanFavorite
		{
			get;
		}

		/// <summary>
		/// This is called from OnFunction only when CanFavorite is true.
		/// </summary>
		public abstract void OnFavoriteAdd();
		public abstract void OnConfigChanged();

		/// <summary>
		/// 継承専用のコンストラクタ
		/// </summary>
		public ViewBase()
		{
		}

		/// <summary>
		/// HandleCreatedイベント
		/// </summary>
		/// <param name="e"></param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
		}

		/// <summary>
		/// 画面切り替え時にメインに呼ばれるイベント
		/// </summary>
		/// <param name="show">表示時はtrue、消されるときはfalse</param>
		public virtual void OnVisible(bool show)
		{
		}

		/// <summary>
		/// ネット接続でのやり取り開始
		/// </summary>
		public virtual void OnStart()
		{
		}

		/// <summary>
		/// ネット接続でやり取り終了
		/// </summary>
		public virtual void OnEnd()
		{
		}

		/// <summary>
		/// レスがダウンロードされるたびにコールされる
		/// </summary>
		/// <param name="buff"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public virtual void OnDataArrived(byte[] buff, int start, int end, ref bool cancel)
		{

		}

		/// <summary>
		/// ファンクションキーアサインの機能が実行されました
		/// </summary>
		/// <param name="func"></param>
		internal virtual bool OnFunction(_2chFunction func)
		{
			// The only shared function is FavoriteAdd, and it is handled only when the view allows
			// it. A false result lets the caller handle the key itself.
			switch (func)
			{
				case _2chFunction.FavoriteAdd:
					if (this.CanFavorite)
					{
						this.OnFavoriteAdd();
						return true;
					}
					break;
				default:
					break;
			}
			return false;
		}

		public virtual void OnProperty()
		{
		}

		/// <summary>
		/// ログ削除ボタンが押下された時に呼ばれる
		/// </summary>
		public virtual void OnRemoveLog()
		{
		}

		/// <summary>
		/// コピーメニューや、ファンクションキーアサインからコピー機能が要求されたときに呼ばれる
		/// </summary>
		public virtual void OnCopy()
		{
		}
	}
}
