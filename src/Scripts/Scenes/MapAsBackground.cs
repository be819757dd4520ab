/*
 * Shows a game map as a non-interactive, slowly drifting backdrop. Awake loads the map prefab
 * under this object, adds a radial gradient behind it, greys out the regions and places the map at
 * screen centre. Start recolours the regions, turns off gestures, environment and oil wells, and
 * starts a coroutine that keeps launching decorative missiles. Each frame Update advances an angle
 * that moves the map along an ellipse around its zero position plus an offset. The nested action
 * can animate that offset on a MainMenuController.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapAsBackground : KGUI
{
	#region Map offset action

	protected class ActionMapZeroPositionOffestTo : Alpha.ActionInterval
	{
		private MainMenuController _mm;
		private Vector2 _startValue;
		private Vector2 _delta;

		public ActionMapZeroPositionOffestTo(MainMenuController mm, Vector2 to, float duration)
			: base(duration)
		{
			this._mm = mm;
			// Holds the target for now; Start turns it into a delta, because the current offset is
			// only read when the action begins.
			this._startValue = to;
		}

		internal override void Start (Alpha.IActionTarget target)
		{
			base.Start (target);

			// Example: offset (0,0) and target (100,0) give delta (100,0), so an Update with f =
			// 0.5 writes (50,0).
			this._delta = this._startValue - this._mm._mapZeroPositionOffest;
			this._startValue = this._mm._mapZeroPositionOffest;
		}

		internal override void Update (float f)
		{
			this._mm._mapZeroPositionOffest = _startValue + _delta * f;
		}
	}

	#endregion

	public MapController Map;
	protected Vector2 _mapZeroPositionOffest = Vector2.zero; 
	protected string map = "Prefabs/Maps/Default";
	private UnityEngine.Vector2 _mapZeroPosition;
	private float _mapOffsetAngle;
	private UnityEngine.Coroutine _missilesCoroutine;

	public bool MoveAround = true;

	protected virtual void Awake()
	{
		Map = Object.Instantiate(Resources.Load<GameObject>(map)).GetComponent<MapController>();
		Map.transform.parent = this.transform;
		Map.transform.localPosition = new Vector3(0, 0, 20);

		RadialGradient bg = new GameObject("Background").AddComponent<RadialGradient>();
		bg.transform.parent = Map.transform;
		// The gradient reaches 20 units past every screen edge and is pushed 11 units back along
		// z, behind the map content.
		bg.transform.position = Help.TargetScreenZero + new Vector3(-20, -20, 0);
		bg.transform.Translate(0, 0, 11);
		bg.ContentSize = Help.TargetScreenSize + new Vector3(40, 40, 0);
		bg.Proportional = false;
		bg.Color1 = new Color32(0, 0, 93, 225);
		bg.Color2 = new Color32(218, 0, 0, 255);
		bg.Opacity = 0.4f;
		bg.UvShift = 0.169f;
		bg.UvSpread = 0.153f;
		bg.UpdateView(false);


		var regions = Map.Regions;
		foreach (var region in regions)
		{
			Map.SetRegionColor(region, Region.States.Unavailable, null);
		}

		_mapZeroPosition = Help.TargetScreenSize / 2f;

		Map.MapContent.AnchorPoint = new Vector2(0.5f, 0.56f);
		UpdateMapPosition();
	}

	private void UpdateMapPosition()
	{
			Vector2 position = _mapZeroPosition + _mapZeroPositionOffest;
			// The drift ellipse has a 300-unit horizontal and a 60-unit vertical radius; at angle
			// 0 the map sits 300 units left of its zero position.
			position.x -= Mathf.Cos(_mapOffsetAngle) * 300;
			position.y += Mathf.Sin(_mapOffsetAngle) * 60;
			Map.MapContent.Position = position;
	}

	protected override void Start()
	{
		base.Start();

		Map.MapContent.MapGesture.enabled = false;

		for (int n = 0; n < Map.Regions.Length; n++)
		{
			Map.Regions[n].RegionView.RegionColor1 = new Color32(198, 0, 33, 255);
			Map.Regions[n].RegionView.RegionColor2 = new Color32(198, 0, 33, 255);
			Map.Regions[n].RegionView.EdgeColor = new Color32(255, 0, 42, 255);
		}
		Map.EnableEnvironment = false;
		Map.EnableOilWells = false;
		Map.Background.Color1 = new Color32(255, 0, 42, 255);
		Map.Background.Color2 = new Color32(255, 0, 42, 255);
		_missilesCoroutine = StartCoroutine(this.LaunchMissile());
	}

	private void Update()
	{
		if(!MoveAround)
		{
			return;
		}
		// At 0.08 radians per second, one loop of the ellipse takes about 78.5 seconds.
		_mapOffsetAngle += UnityEngine.Time.deltaTime * 0.08f;
		UpdateMapPosition();
	}

	private System.Collections.IEnumerator LaunchMissile()
	{
		int count = Map.Regions.Length;
		while (true)
		{
			// pick up 2 random regions
			int idxFrom = Help.Random.Next(count);
			int idxTo = -1;
			List<int> targets = new List<int>();
			for (int i = 0; i < count; i++)
			{
				// A target must lie more than 300 units away horizontally, which also excludes the
				// source region itself.
				if (Mathf.Abs(Map.Regions[idxFrom].PinObject.transform.position.x - Map.Regions[i].PinObject.transform.position.x) > 300)
				{
					targets.Add(i);
				}
			}
			// If no region is far enough away, this round launches nothing and the loop waits for
			// the next one.
			if (targets.Count > 0)
			{
				idxTo = targets[Help.Random.Next(targets.Count)];
				MapMissile m = Map.CreateMissile(Map.Regions[idxFrom], Map.Regions[idxTo]);
				m.TurnsVisible = false;
				m.Factor = 0;
				m.Opacity = 0;
				m.RunAction(new MapMissile.ActionFactorTo(1, 5));
				// The missile fades in, holds, fades out and then destroys its own game object, so
				// missiles do not pile up.
				m.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[]{
						new MapMissile.ActionOpacityTo(1, 1),
						new Alpha.ActionDelay(2), 
						new MapMissile.ActionOpacityTo(0, 2),
						new Alpha.ActionDestroy(m.gameObject)}));
			}
			yield return new WaitForSeconds(2);
		}
	}

	protected override void OnDestroy()
	{
		// The missile loop never ends by itself and must be stopped here.
		StopCoroutine(_missilesCoroutine);
		base.OnDestroy();
	}
}
