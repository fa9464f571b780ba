// Parts no screen of the game calls yet (number, movement, choice widgets, the touch axis, fades and odd helpers):
// each is built as a prefab would carry it (fields set before Awake) and driven through its own calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WidgetPartsTests
{
	static void Fresh()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		EnginePlayer.Reset();
	}

	static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static T Child<T>(Component parent, string name) where T : Component { return Obj(name, parent.transform).AddComponent<T>(); }

	// As a prefab: the fields are set before Awake runs.
	static T Add<T>(GameObject go, Action<T> set) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	static Vector2 Uv(GameObject go, int child) { return go.transform.GetChild(child).GetComponent<Renderer>().material.mainTextureOffset; }

	static void Touch(params Touch[] touches)
	{
		Input.SetTouches(touches);
		EnginePlayer.Step();
	}

	static Touch Finger(int id, TouchPhase phase, float x, float y) { return new Touch { fingerId = id, phase = phase, position = new Vector2(x, y) }; }

	[Fact]
	public void NumberWidgetsShowTheirValue()
	{
		Fresh();
		GameObject quads = Obj("NumberLabel");
		for (int i = 0; i < 4; i++) Obj("Quad" + i, quads.transform).AddComponent<MeshRenderer>();
		UINumberLabel label = quads.AddComponent<UINumberLabel>();
		label.SetValue(305);
		label.SetAlpha(1f);
		EnginePlayer.Step();
		Assert.Equal(new[] { label.offsets[5], label.offsets[0], label.offsets[3] }, Enumerable.Range(0, 3).Select(i => Uv(quads, i)));
		Assert.Equal(Vector3.zero, quads.transform.GetChild(3).localScale);
		label.SetValue(0);
		EnginePlayer.Step();
		Assert.Equal(label.offsets[0], Uv(quads, 0));
		Assert.Equal(Vector3.zero, quads.transform.GetChild(1).localScale);
		Assert.Equal(7, label.intLen(9999999));

		// The UV label cuts a 7x7 sheet: digit d is cell d of the top row.
		GameObject uvQuads = Obj("NumberUVLabel");
		for (int i = 0; i < 8; i++) Obj("Quad" + i, uvQuads.transform).AddComponent<MeshRenderer>();
		UINumberUVLabel uvLabel = Add<UINumberUVLabel>(uvQuads, l => l.size = Enumerable.Repeat(new Vector2(28, 32), 10).ToArray());
		uvLabel.SetValue(42);
		EnginePlayer.Step();
		Assert.Equal(new Vector2(1f / 7 * 2, 1f / 7 * 6), Uv(uvQuads, 0));
		Assert.Equal(new Vector2(1f / 7 * 4, 1f / 7 * 6), Uv(uvQuads, 1));
		Assert.Equal(Vector3.zero, uvQuads.transform.GetChild(2).localScale);
		uvLabel.SetValue(0);
		EnginePlayer.Step();
		Assert.Equal(new Vector2(0, 1f / 7 * 6), Uv(uvQuads, 0));
		Assert.Equal(Vector3.zero, uvQuads.transform.GetChild(1).localScale);
		// A new type redraws the same value with its cells; 9,999,999 has seven digits, so the eighth cell collapses.
		uvLabel.SetValue(0, 1);
		Assert.Equal(uvLabel.offsets_type2[0], Uv(uvQuads, 0));
		uvLabel.SetValue(10000000);
		uvLabel.SetValue(9999999);
		Assert.Equal(Vector3.zero, uvQuads.transform.GetChild(7).localScale);
		// With a front icon, cell 0 is the icon (drawn left of the digits) and digit d is cell d + 1.
		GameObject iconQuads = Obj("IconNumberUVLabel");
		for (int i = 0; i < 2; i++) Obj("Quad" + i, iconQuads.transform).AddComponent<MeshRenderer>();
		Add<UINumberUVLabel>(iconQuads, l => l.IsUseFrontIcon = true).SetValue(7);
		Assert.Equal(new Vector2(1f / 7, 1f / 7 * 5), Uv(iconQuads, 0));
		Assert.Equal(new Vector2(0, 1f / 7 * 6), Uv(iconQuads, 1));

		SpriteNumber number = Obj("SpriteNumber").AddComponent<SpriteNumber>();
		number.imgName = "num_{0}";
		number.alignTools = new AlignTools[0];
		number.numberSprite = Enumerable.Range(0, 3).Select(i => Child<UISprite>(number, "Digit" + i)).ToArray();
		number.SetValue(305);
		Assert.Equal(new[] { "num_5", "num_0", "num_3" }, number.numberSprite.Select(s => s.spriteName));
		number.SetValue(7);
		number.SetAlpha(0.5f);
		Assert.Equal("num_7", number.numberSprite[0].spriteName);
		Assert.Equal(new[] { true, false, false }, number.numberSprite.Select(s => s.gameObject.activeSelf));
		Assert.Equal(new[] { 0.5f, 1f }, number.numberSprite.Take(2).Select(s => s.alpha));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void MovementWidgetsSlideFadeAndDrag()
	{
		Fresh();
		dhTweenPosition panel = Obj("Panel").AddComponent<dhTweenPosition>();
		dhMoveObject mover = Obj("Mover").AddComponent<dhMoveObject>();
		mover.m_dhTweenPosition = panel;
		int arrived = 0;
		mover.setMoveFinishCallback(() => arrived++);
		mover.Left(false);
		Assert.Equal(547f, panel.transform.localPosition.x);
		EnginePlayer.Advance(0.1f);
		Assert.InRange(panel.transform.localPosition.x, 300f, 360f);
		EnginePlayer.Advance(0.2f);
		Assert.Equal(Vector3.zero, panel.transform.localPosition);
		Assert.Equal(1, arrived);
		mover.Right(true);
		EnginePlayer.Advance(0.3f);
		Assert.Equal(mover.m_rightPosition, panel.transform.localPosition);
		Assert.Equal(2, arrived);

		// Show rises from 40 below while fading in; FinishedCallback hides it a second later.
		GameObject box = Obj("Box");
		UISprite boxSprite = box.AddComponent<UISprite>();
		TweenAlpha fade = box.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.duration = 0.2f;
		dhTweenPosition slide = box.AddComponent<dhTweenPosition>();
		slide.duration = 0.2f;
		dhUIShowAndHideScript showHide = box.AddComponent<dhUIShowAndHideScript>();
		showHide.m_tweenAlphas = new[] { fade };
		showHide.m_tweenPosition = slide;
		box.SetActive(false);
		showHide.Show();
		EnginePlayer.Step();
		Assert.InRange(box.transform.localPosition.y, -40f, 0f);
		EnginePlayer.Advance(0.3f);
		Assert.Equal(Vector3.one, box.transform.localPosition);
		Assert.Equal(1f, boxSprite.alpha);
		showHide.FinishedCallback();
		EnginePlayer.Advance(0.9f);
		Assert.Equal(1f, boxSprite.alpha);
		EnginePlayer.Advance(0.4f);
		Assert.Equal(0f, boxSprite.alpha);
		Assert.Equal(new Vector3(0, 40, 0), box.transform.localPosition);

		UITexture curtain = Obj("Curtain").AddComponent<UITexture>();
		dhFadeManager fader = Obj("Fader").AddComponent<dhFadeManager>();
		fader.m_texture = curtain;
		int faded = 0;
		fader.FadeIn(() => faded++);
		EnginePlayer.Advance(0.6f);
		Assert.InRange(curtain.alpha, 0.3f, 0.7f);
		EnginePlayer.Advance(0.7f);
		Assert.Equal(1f, curtain.alpha);
		Assert.Equal(1, faded);
		fader.FadeOut(() => faded++);
		EnginePlayer.Advance(1.3f);
		Assert.Equal(0f, curtain.alpha);
		Assert.False(fader.gameObject.activeSelf);
		Assert.Equal(2, faded);

		// NGUI sends OnDrag to the pressed object: the card then follows the pointer while the button is held.
		Obj("Camera").AddComponent<Camera>();
		GameObject card = Obj("Card");
		card.AddComponent<dhDragScript>();
		Input.mousePosition = new Vector3(568, 320, 0);
		Input.HoldMouse(true);
		card.SendMessage("OnDrag", Vector2.zero, SendMessageOptions.DontRequireReceiver);
		Input.mousePosition = new Vector3(728, 320, 0);
		EnginePlayer.Step();
		Assert.Equal(0.5f, card.transform.position.x, 3);
		Input.HoldMouse(false);
		Input.mousePosition = new Vector3(888, 320, 0);
		EnginePlayer.Step();
		Assert.Equal(0.5f, card.transform.position.x, 3);

		// A handle relays press and drag to a strip that scrolls (not while held still), flings on release and stops at its limits.
		dhUIWidgetLimitPosition strip = Obj("Strip").AddComponent<dhUIWidgetLimitPosition>();
		dhUIDrag handle = Obj("Handle").AddComponent<dhUIDrag>();
		handle.target = strip.gameObject;
		handle.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < 3; i++)
		{
			handle.SendMessage("OnDrag", new Vector2(-10, 0), SendMessageOptions.DontRequireReceiver);
			EnginePlayer.Step();
		}
		EnginePlayer.Step();
		Assert.Equal(-24f, strip.transform.localPosition.x, 3);
		handle.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		EnginePlayer.Advance(1f);
		float flung = strip.transform.localPosition.x;
		Assert.InRange(flung, -45f, -30f);
		EnginePlayer.Advance(0.5f);
		Assert.Equal(flung, strip.transform.localPosition.x);
		handle.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		handle.SendMessage("OnDrag", new Vector2(100, 0), SendMessageOptions.DontRequireReceiver);
		EnginePlayer.Step();
		Assert.Equal(0f, strip.transform.localPosition.x);

		dhUILabelProgressBar bar = Obj("Bar").AddComponent<dhUILabelProgressBar>();
		bar.m_valueLabel = Child<UILabel>(bar, "Value");
		bar.m_progressBar = bar.gameObject.AddComponent<UIProgressBar>();
		bar.ShowUI(37.8f, 50);
		Assert.Equal("37/50", bar.m_valueLabel.text);
		Assert.Equal(0.756f, bar.m_progressBar.value, 4);
		Assert.Equal(-1, Obj("Tagged").AddComponent<dhIndexScript>().Index);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ChoiceWidgetsKeepOneChoice()
	{
		Fresh();
		dhUIDropDownMenu menu = Obj("Menu").AddComponent<dhUIDropDownMenu>();
		dhUIDropDownMenuMoreItem more = Child<dhUIDropDownMenuMoreItem>(menu, "More");
		more.m_dhUIDropDownMenu = menu;
		more.m_titleLabel = Child<UILabel>(more, "Title");
		more.m_rotationIconSprite = Child<UISprite>(more, "Arrow");
		menu.m_moreButton = more.gameObject;
		menu.m_contentBox = Obj("Content", menu.transform);
		menu.m_contentBox.SetActive(false);
		menu.m_items = new[] { "Gold", "Ruby" }.Select((title, i) =>
		{
			dhUIDropDownMenuItem item = Child<dhUIDropDownMenuItem>(menu.m_contentBox.transform, title);
			item.Index = i;
			item.m_dhUIDropDownMenu = menu;
			item.m_titleLabel = Child<UILabel>(item, "Label");
			item.m_titleLabel.text = title;
			item.m_checkIconSprite = Child<UISprite>(item, "Check");
			return item;
		}).ToArray();
		int picked = -1;
		menu.setSelectCallback(i => picked = i);
		EnginePlayer.Step();
		Func<bool[]> checks = () => menu.m_items.Select(it => it.m_checkIconSprite.gameObject.activeSelf).ToArray();
		more.onClickButton();
		Assert.True(menu.m_contentBox.activeSelf);
		Assert.False(more.gameObject.activeSelf);
		Assert.Equal(new[] { true, false }, checks());
		Assert.Equal(180f, more.m_rotationIconSprite.transform.localRotation.z);
		menu.m_items[1].onClickButton();
		Assert.Equal(1, picked);
		Assert.Equal("Ruby", more.m_titleLabel.text);
		Assert.False(menu.m_contentBox.activeSelf);
		Assert.True(more.gameObject.activeSelf);
		Assert.Equal(0f, more.m_rotationIconSprite.transform.localRotation.z);
		more.onClickButton();
		Assert.Equal(new[] { false, true }, checks());

		CheckBoxTools group = Obj("Group").AddComponent<CheckBoxTools>();
		group.m_checkBoxItems = Enumerable.Range(0, 3).Select(i =>
		{
			CheckBoxItem box = Child<CheckBoxItem>(group, "Box" + i);
			box.m_checkBoxTools = group;
			box.m_selectGameObject = Obj("Mark", box.transform);
			box.m_selectGameObject.SetActive(false);
			box.isStartCheck = i == 2;
			return box;
		}).ToArray();
		Func<bool[]> marks = () => group.m_checkBoxItems.Select(b => b.m_selectGameObject.activeSelf).ToArray();
		EnginePlayer.Step();
		Assert.Equal(2, group.GetIndex);
		Assert.Equal(new[] { false, false, true }, marks());
		group.m_checkBoxItems[0].onClickButton();
		Assert.Equal(0, group.GetIndex);
		Assert.Equal(new[] { true, false, false }, marks());

		PaginationUI pages = Obj("Pages").AddComponent<PaginationUI>();
		pages.m_grid = Child<UIGrid>(pages, "Grid");
		pages.m_grid.cellWidth = 30;
		PaginationItemUI dot = Obj("Dot").AddComponent<PaginationItemUI>();
		dot.m_selectSprite = Child<UISprite>(dot, "On");
		pages.m_item = dot.gameObject;
		pages.Show(3, 1);
		Transform grid = pages.m_grid.transform;
		Func<bool[]> dots = () => Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<PaginationItemUI>().m_selectSprite.gameObject.activeSelf).ToArray();
		Assert.Equal(new[] { false, true, false }, dots());
		Assert.Equal(new[] { 0f, 30f, 60f }, Enumerable.Range(0, 3).Select(i => grid.GetChild(i).localPosition.x));
		pages.NextSelect();
		pages.NextSelect();
		Assert.Equal(new[] { false, false, true }, dots());
		pages.Select(5);
		for (int i = 0; i < 3; i++) pages.PreviousSelect();
		Assert.Equal(new[] { true, false, false }, dots());

		// A star row shows count copies of its template in a grid: three, none, then two.
		UIGrid stars = Obj("Stars").AddComponent<UIGrid>();
		dhUIWidgetAlign row = stars.gameObject.AddComponent<dhUIWidgetAlign>();
		row.m_grid = stars;
		row.m_item = Child<UISprite>(stars, "Star");
		row.Show(3);
		row.Show(0);
		Assert.False(row.m_item.gameObject.activeSelf);
		row.Show(2);
		Assert.Equal(new[] { 0f, 200f }, stars.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.localPosition.x));

		ListScrollBar scroll = Obj("Scroll").AddComponent<ListScrollBar>();
		scroll.scrollLength = 200;
		scroll.SetValue(0f);
		Assert.Equal(new Vector3(100, 0, 0), scroll.transform.localPosition);
		scroll.SetValue(0.75f);
		Assert.Equal(new Vector3(-50, 0, 0), scroll.transform.localPosition);
		scroll.scrollDir = ListScrollBar.ScrollDir.Vertical;
		scroll.SetValue(1f);
		Assert.Equal(new Vector3(0, -100, 0), scroll.transform.localPosition);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void UppercaseLangPackLabelAndTweenedPopupWithoutABox()
	{
		Fresh();
		UILabel title = Obj("Title").AddComponent<UILabel>();
		Add<LangPackUI>(title.gameObject, l => { l.key = "Confirm"; l.isChangeUpper = true; });
		EnginePlayer.Step();
		Assert.Equal(LangPack.Get("Confirm").ToUpper(), title.text);

		// A popup that slides in on its tween and has no box to scale shows and closes.
		GameObject box = Obj("Popup");
		TweenPosition slide = box.AddComponent<TweenPosition>();
		PopupUI popup = Add<PopupUI>(box, p => p.movePosition = slide);
		popup.SetPopupInfo(PopupType.CommonAlertPopup, null);
		EnginePlayer.Advance(1f);
		popup.HideUI();
		EnginePlayer.Advance(1f);
		Assert.True(popup == null);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void SpineAndColliderPartsKeepSpeedDelayFlipAndSize()
	{
		Fresh();
		GameObject model = Obj("Model");
		model.AddComponent<MeshRenderer>();
		Spine.Unity.SkeletonAnimation skeleton = model.AddComponent<Spine.Unity.SkeletonAnimation>();
		SpineAnimationManager anim = model.AddComponent<SpineAnimationManager>();
		EnginePlayer.Step();
		anim.Play("walk", true);
		anim.Play("attack", false, 2f);
		Assert.Equal(2f, skeleton.timeScale);
		// Queued mid-attack (1 s long) with a delay of 0.25: it starts 0.25 s after the attack ends, at its own speed.
		anim.Play("attack");
		EnginePlayer.Advance(0.5f);
		anim.PlayQueued("idle", false, 2f, 0, 0.25f);
		EnginePlayer.Advance(0.5f);
		Assert.Equal("attack", skeleton.state.GetCurrent(0).animation.name);
		EnginePlayer.Advance(0.3f);
		Assert.Equal("idle", skeleton.state.GetCurrent(0).animation.name);
		EnginePlayer.Advance(0.2f);
		Assert.InRange(anim.currentTrack.time, 0.4f, 0.5f);

		// Flipping twice in a row keeps the collider mirrored once.
		SkeletonRenderSize size = Obj("Size").AddComponent<SkeletonRenderSize>();
		CircleCollider2D circle = size.gameObject.AddComponent<CircleCollider2D>();
		circle.offset = new Vector2(0.5f, 0);
		size.SetInfo(circle);
		size.SetScale(1f, true);
		size.SetScale(1f, true);
		Assert.Equal(-0.5f, circle.offset.x);

		AlignItem item = Obj("Item").AddComponent<AlignItem>();
		item.Type = AlignItem.ItemType.Collider;
		item.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(40, 20);
		Assert.Equal(new[] { 40f, 20f }, new[] { item.Width, item.Height });
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void AxisControllerTurnsTouchesIntoAxisAndSwipes()
	{
		Fresh();
		Camera cam = Obj("TouchCamera").AddComponent<Camera>();
		// A controller with no touch camera takes the same touches (and swipes) without failing.
		Obj("NoCamera").AddComponent<AxisControllerBase>();
		AxisControllerBase stick = Add<AxisControllerBase>(Obj("Stick"), a => a.TouchCamera = cam);
		List<Vector2> moves = new List<Vector2>(), swipes = new List<Vector2>();
		stick.OnAxisMove += v => moves.Add(v);
		stick.OnSwipe += d => swipes.Add(d);
		// A slow drag to the right: the axis builds up to full, pointing against the finger (deltaPos is old - new).
		Touch(Finger(7, TouchPhase.Began, 500, 300));
		for (int i = 1; i <= 10; i++) Touch(Finger(7, TouchPhase.Moved, 500 + 30 * i, 300));
		Assert.Equal(-1f, stick.AxisX);
		Assert.Equal(0f, stick.AxisY);
		Assert.Equal(new Vector2(-1, 0), moves.Last());
		Touch(Finger(7, TouchPhase.Ended, 800, 300));
		Assert.Equal(0f, stick.AxisX);
		Assert.Empty(swipes);
		// A quick flick up is a swipe up.
		Touch(Finger(8, TouchPhase.Began, 500, 300));
		Touch(Finger(8, TouchPhase.Moved, 505, 340));
		Touch(Finger(8, TouchPhase.Ended, 505, 380));
		Assert.Equal(new[] { new Vector2(0, 1) }, swipes);

		// Two fingers: while the first rests, a flick of the second is that finger's swipe.
		AxisControllerBase pad = Add<AxisControllerBase>(Obj("Pad"), a => { a.TouchCamera = cam; a.checkMultiTouch = true; });
		swipes.Clear();
		pad.OnSwipe += d => swipes.Add(d);
		Touch(Finger(0, TouchPhase.Began, 100, 100));
		Touch(Finger(0, TouchPhase.Stationary, 100, 100), Finger(1, TouchPhase.Began, 600, 300));
		Touch(Finger(0, TouchPhase.Stationary, 100, 100), Finger(1, TouchPhase.Moved, 560, 300));
		Touch(Finger(0, TouchPhase.Stationary, 100, 100), Finger(1, TouchPhase.Ended, 500, 300));
		Assert.Equal(new[] { new Vector2(-1, 0) }, swipes);
		// The first finger lifts while the second stays: the second is still tracked and its flick counts.
		Touch(Finger(0, TouchPhase.Stationary, 100, 100), Finger(2, TouchPhase.Began, 500, 300));
		Touch(Finger(0, TouchPhase.Ended, 100, 100), Finger(2, TouchPhase.Moved, 500, 340));
		Touch(Finger(2, TouchPhase.Ended, 500, 380));
		Assert.Equal(new[] { new Vector2(-1, 0), new Vector2(0, 1) }, swipes);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void FadesBackgroundAndSpriteHelpersWork()
	{
		Fresh();
		// DetectLeaks lists the live objects by type, most first.
		Obj("Leaks").AddComponent<DetectLeaks>();
		Obj("A").AddComponent<UISprite>();
		Obj("B").AddComponent<UISprite>();
		EnginePlayer.Step();
		Assert.Contains("UISprite: 2", GUILayout.labels);
		int[] counts = GUILayout.labels.Select(l => int.Parse(l.Substring(l.LastIndexOf(' ') + 1))).ToArray();
		Assert.Equal(counts.OrderByDescending(c => c), counts);

		// CameraFade draws a fade with rising alpha, holds it for the delay, calls back, then removes itself.
		int fades = 0;
		CameraFade.Fade(CameraFade.FadeType.In, new Color(0, 0, 0, 1), 0.3f, 0.3f, () => fades++);
		EnginePlayer.Advance(0.2f);
		Assert.InRange(GUI.color.a, 0.1f, 0.9f);
		EnginePlayer.Advance(0.3f);
		Assert.Equal(1f, GUI.color.a);
		Assert.Equal(0, fades);
		EnginePlayer.Advance(0.3f);
		Assert.Equal(1, fades);
		Assert.Null(UnityEngine.Object.FindObjectOfType<CameraFade>());
		CameraFade.StartAlphaFade(Color.white, false, 0.3f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CameraFade>());

		BackGroundCamera.HideBackGround();
		BackGroundCamera background = BackGroundCamera.Instance;
		Assert.True(background.blackObj.activeSelf);
		BackGroundCamera.ShowBackGround();
		Assert.False(background.blackObj.activeSelf);
		EnginePlayer.RegisterScene("WidgetPartsEmpty");
		Application.LoadLevel("WidgetPartsEmpty");
		EnginePlayer.Step();
		Assert.True(background == BackGroundCamera.Instance);

		ImageTextBoxUI textBox = Obj("TextBox").AddComponent<ImageTextBoxUI>();
		textBox.setString("unwired");
		textBox.m_label = Child<UILabel>(textBox, "Label");
		textBox.m_sprite = Child<UISprite>(textBox, "Icon");
		textBox.setString("Gold 30");
		textBox.setTextColor(new Color(1, 0, 0, 1));
		textBox.setSpriteName("icon_gold");
		Assert.Equal("Gold 30", textBox.m_label.text);
		Assert.Equal(new Color(1, 0, 0, 1), textBox.m_label.color);
		Assert.Equal("icon_gold", textBox.m_sprite.spriteName);
		Obj("Sorted").AddComponent<SortingLayerExposed>();

		// A one-pass flip-book shows each frame in turn, then its default frame, and hides.
		UISprite fx = Obj("Fx").AddComponent<UISprite>();
		AutoNguiSpriteAnim anim = Add<AutoNguiSpriteAnim>(fx.gameObject, a =>
		{
			a.prefix = "fx_";
			a.spriteList = new[] { "a", "b", "c" };
			a.speed = 100;
			a.m_playMode = AutoNguiSpriteAnim.PlayMode.Once;
			a.defaultSpriteName = "fx_idle";
			a.isHide = true;
		});
		EnginePlayer.Step();
		Assert.Equal("fx_idle", fx.spriteName);
		anim.Play();
		List<string> shown = new List<string>();
		for (int i = 0; i < 12 && fx.gameObject.activeSelf; i++)
		{
			EnginePlayer.Step();
			shown.Add(fx.spriteName);
		}
		Assert.Equal(new[] { "fx_a", "fx_b", "fx_c", "fx_idle" }, shown.Distinct());
		Assert.False(fx.gameObject.activeSelf);

		// A scoring SpriteTable rolls each digit's animation, stops it on its digit, and lays the digits out right to left.
		GameObject score = Obj("Score");
		SpriteTableItem[] digits = Enumerable.Range(0, 3).Select(i =>
		{
			UISprite s = Child<UISprite>(score.transform, "Digit" + i);
			s.width = 20;
			Add<AutoNguiSpriteAnim>(s.gameObject, a => { a.prefix = "score_num_"; a.spriteList = Enumerable.Range(0, 10).Select(d => d.ToString()).ToArray(); a.speed = 30; });
			return s.gameObject.AddComponent<SpriteTableItem>();
		}).ToArray();
		SpriteTable table = Add<SpriteTable>(score, t => { t.spriteItemArray.AddRange(digits); t.IsPlayAnimation = true; });
		table.SetNumber(42);
		EnginePlayer.Advance(0.2f);
		Assert.True(table.IsScoring);
		EnginePlayer.Advance(2f);
		Assert.False(table.IsScoring);
		Assert.Equal(new[] { "score_num_2", "score_num_4" }, digits.Take(2).Select(d => d.SpriteImage.spriteName));
		Assert.Equal(new[] { true, true, false }, digits.Select(d => d.gameObject.activeSelf));
		Assert.Equal(new[] { -10f, -30f }, digits.Take(2).Select(d => d.transform.localPosition.x));
		Assert.Equal(40f, table.TotalWidth);
		Assert.Equal(20f, score.transform.localPosition.x);
		Assert.Empty(EnginePlayer.Errors);
	}
}
