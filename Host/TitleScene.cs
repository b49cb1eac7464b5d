// Scene "Title": the title screen, the name dialog and the managers of the start.
using UnityEngine;

namespace Host
{
	public static class TitleScene
	{
		public static void Build()
		{
			Common.Managers();
			Make.Root("AndroidOBBSeq").Add<AndroidOBBSeq>();
			Make.Root("SoundManager").Add<SoundManager>();
			Make.Root("SEManager").Add<SEManager>();

			GameObject canvas = Make.Canvas("Canvas");
			GameObject main = canvas.At("TitleMain");
			main.Add<TitleMainController>().prefTitle = Make.Prefab("title", p =>
			{
				p.At("bg").Image("title_bg");
				p.At("null/btn_start").Button("START");
				p.At("null/btn_help").Button("HELP");
			});
			main.Add<TitleSequence>().nameuiprefab = Make.Prefab("NameUI", p => p.Add<NameUI>().nameprefab = NameWindow());
		}

		/// <summary>The name dialog (NameUI's nameprefab), also the options' name change.</summary>
		internal static GameObject NameWindow()
		{
			return Make.Prefab("NameWindow", p =>
			{
				p.Add<Animator>();
				p.At("null/title/Text_00").Text();
				p.At("null/Text_00").Text();
				p.At("null/Text_01").Text();
				p.At("null/inputField").Input();
				p.At("null/btn0").Button("", "Text_00");
				p.At("null/btn_close").Button();
			});
		}
	}
}
