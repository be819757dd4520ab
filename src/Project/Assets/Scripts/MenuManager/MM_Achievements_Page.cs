/*
 * Builds the achievements menu page when the component wakes. It adds a header, a page icon and a
 * back button that returns to the General page through the menu manager, plus two buttons that
 * open the Game Center achievements and leaderboards screens. It then fills a vertical carousel
 * list with one achievement view per Game Center achievement.
 */
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using Hive.GameCenter;

public class MMAchievementsPage : MMPage
{
	void Awake()
	{		
		CreateHeader(LangLibrary.GetText("Achievements.Title"));	
		
		KSprite icon = new GameObject("PageIcon").AddComponent< KSprite >();
		icon.transform.parent = transform;
		icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel);
		icon.Load("Atlases/MainMenu/MainMenu", "Achievements");
		
		CreateBackButton();
		// The back button is pushed 100 units right so the two Game Center buttons fit to its
		// left.
		BackButton.transform.Translate(100, 0, 0);
		BackButton.OnPressed += (sender, e)=>{ _mm.SwithToPage(MainMenuPages.General); };
		
		KSpriteButton achv = new GameObject("achv").AddComponent<KSpriteButton>();
		achv.transform.parent = transform;
		// Places this button left of the back button, half its width plus 60 units from its
		// centre; the leaderboards button below uses 160, so the two sit 100 units apart.
		achv.transform.localPosition = Help.Translate(BackButton.transform.localPosition, -BackButton.Size.x * 0.5f - 60f, 0f, 0f);
		achv.CollectionPath = "Atlases/MainMenu/MainMenu";
		achv.NormalSpritePath = "btnAchievements";
		achv.Load();
		achv.OnPressed += (sender, args)=>{ GameCenter.ShowAchievements(null); };
		
		achv = new GameObject("lb").AddComponent<KSpriteButton>();
		achv.transform.parent = transform;
		achv.transform.localPosition = Help.Translate(BackButton.transform.localPosition, -BackButton.Size.x * 0.5f  - 160f, 0f, 0f);
		achv.CollectionPath = "Atlases/MainMenu/MainMenu";
		achv.NormalSpritePath = "btnLeaderboards";
		achv.Load();
		achv.OnPressed += (sender, args)=>{ GameCenter.ShowLeaderboards(null);  };
		
		float headerY = _guiHeaderLevel - 50;
		float footerY = 180;
		CarrouselListBox listBox = new GameObject("Scroll").AddComponent<CarrouselListBox>();
		// Item width is 80% of the screen; the zero height is what each view is loaded with.
		Vector2 itemSize = new Vector2(Help.ScreenSize.x * 0.8f, 0);
		AchievementView achiView = null;
		
		AchievementsCollection achievements = GameCenter.Achievements;
		
		List<KGUI> scrollChilds = new List<KGUI>(achievements.Count);
		for(int i = 0; i < achievements.Count; ++ i)
		{
			Achievement a = achievements[i] as Achievement;
			
			achiView = new GameObject(a.Name).AddComponent<AchievementView>();
			achiView.Load(a, itemSize);	
			scrollChilds.Add(achiView);
		}
		
		listBox.transform.parent = transform;
		// Centres the list vertically between the footer and header lines; for example, with
		// headerY 700 and footerY 180 the centre is 180 + 260 = 440.
		listBox.transform.localPosition = new Vector3(Help.ScreenCenter.x, footerY + (headerY - footerY) * 0.5f, 0);
		listBox.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
		listBox.Style = CarrouselMenu.ScrollStyle.Round;
		// Spacing is the last created view's height plus a 30 unit gap.
		listBox.DistanceStep = achiView.Size.y + 30;
		listBox.ScaleStep = 0.3f;
		itemSize = Help.ScreenSize * 0.8f;
		// The touch area is 5.5 item spacings tall; with a spacing of 100 it is 550 units high.
		itemSize.y = listBox.DistanceStep * 5.5f;
		listBox.ColliderSize = itemSize;
		listBox.AddChilds(scrollChilds.ToArray());
		listBox.Load();
	}
}
