namespace App.Models
{
	/// <summary>
	/// Complex effects the view can play (carousels and cut scenes); "MetaGameGowTo" keeps its
	/// spelling.
	/// </summary>
	public enum ComplexEffectType
	{
		Intro,
		RacingHowTo,
		MetaGameGowTo,
		WinCutScene,
		OutroComics,
		OutroComicsExtremeHard,
		DefeatCutScene,
		ShootingHowTo,
		RacingControlHowTo
	}
}
