/*
 * Lists the actions that can be bound to keys. Each carries a Description attribute with a short
 * Japanese display label. None is 0, so a default value means no action. The other members are
 * numbered in declaration order starting at 1, so inserting a member changes the numbers of every
 * member after it.
 */
using System;

namespace Lorvotor._2ch
{
	/// <summary>
	/// キーに割り当てる機能
	/// </summary>
	public enum _2chFunction
	{
		None = 0,
		[Description("上")] Up,
		[Description("下")] Down,
		[Description("左")] Left,
		[Description("右")] Right,
		[Description("前ﾍﾟｰｼﾞ")] PageUp,
		[Description("次ﾍﾟｰｼﾞ")] PageDown,
		[Description("前ﾚｽ")] ResPrev,
		[Description("次ﾚｽ")] ResNext,
		[Description("先頭")] JumpTop,
		[Description("末尾")] JumpEnd,
		[Description("100前")] JumpPrev100,
		[Description("100後")] JumpNext100,
		[Description("ｱﾝｶｰ戻り")] AnchorBack,
		[Description("前ﾋﾞｭｰ")] ViewPrev,
		[Description("次ﾋﾞｭｰ")] ViewNext,
		[Description("検索開始")] SearchStart,
		[Description("前検索")] SearchPrev,
		[Description("次検索")] SearchNext,
		[Description("最新取得")] Refresh,
		[Description("お気に入り登録")] FavoriteAdd,
		[Description("お気に入り表示")] FavoritSetting,
		[Description("ﾌﾙｽｸﾘｰﾝ")] FullScreen,
		[Description("ﾀｲﾄﾙのみ")] TitleOnly,
	}
}
