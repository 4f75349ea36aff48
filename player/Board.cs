// Builders of the board that the level and challenge scenes share: the word lists, the camera, the
// tile prefabs and the column geometry, as their scene files and prefabs would hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Board
{
	/// <summary>Debian's word list (package wamerican).</summary>
	public static string DictionaryFile = "/usr/share/dict/american-english";
	/// <summary>A row is this many world units; a tile is 65 local units, so the tiles' root is scaled by Row/65.</summary>
	public const float Row = 0.829f, Tile = 65f;
	/// <summary>Local x of column i, local y of row r (0 at the bottom) and of the spawn height, in the tiles' root.</summary>
	public static float ColumnX(int i) => -195f + Tile * i;
	public static float RowY(int r) => -200f + Tile * r;
	public const float SpawnY = 300f;

	static TextAsset[] wordLists;

	/// <summary>
	/// WordChecker.WordPairs: the all-lowercase alphabetic words of 3 letters or more, upper-cased,
	/// one TextAsset per two-letter prefix whose text is its words joined by commas.
	/// </summary>
	public static TextAsset[] WordLists()
	{
		if (wordLists == null)
			wordLists = File.ReadLines(DictionaryFile)
				.Where(w => w.Length >= 3 && w.All(c => char.IsLetter(c) && char.IsLower(c)))
				.Select(w => w.ToUpperInvariant())
				.GroupBy(w => w.Substring(0, 2))
				.Select(g => new TextAsset(string.Join(",", g)) { name = g.Key })
				.ToArray();
		return wordLists;
	}

	/// <summary>The main camera: orthographic, 12.8 world units tall, centred on the world origin.</summary>
	public static Camera MainCamera()
	{
		var cam = Build.Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.orthographicSize = 6.4f;
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	/// <summary>The tiles' root and its columns: start positions (spawn height), top cells and the floor.</summary>
	public class Frame
	{
		public GameObject root, rail;
		public GameObject[] starts = new GameObject[7], tops = new GameObject[7];
	}

	/// <summary>
	/// The tiles' root at world y centreY, scaled so a 65-unit tile is a 0.829-unit row. StartPositions[0]
	/// is the letter tile prefab itself (the pool's template), the others mark their columns.
	/// </summary>
	public static Frame Columns(Transform parent, GameObject letterTile, float centreY = -1f)
	{
		var f = new Frame { root = Build.Obj("TilesRoot", parent) };
		f.root.transform.position = new Vector3(0, centreY, 0);
		f.root.transform.localScale = Vector3.one * (Row / Tile);
		for (int i = 0; i < 7; i++)
		{
			f.starts[i] = i == 0 ? letterTile : Build.Obj("Start" + i, f.root.transform);
			f.starts[i].transform.SetParent(f.root.transform, false);
			f.starts[i].transform.localPosition = new Vector3(ColumnX(i), SpawnY, 0);
			f.tops[i] = Build.Obj("TopSpot" + i, f.root.transform);
			f.tops[i].transform.localPosition = new Vector3(ColumnX(i), RowY(6), 0);
		}
		f.rail = Build.Obj("BottomRail", f.root.transform);
		f.rail.transform.localPosition = new Vector3(0, RowY(0) - Tile / 2 - 10, 0);
		f.rail.AddComponent<BoxCollider2D>().size = new Vector2(Tile * 8, 20);
		return f;
	}

	/// <summary>
	/// An inactive tile prefab: the tile component T on an Image, a 65-unit collider and a body that
	/// falls, tagged DTile; a smaller SelectZone (layer SELECT) that a drag passes through; the letter
	/// and its value; the remaining fields filled with blanks.
	/// </summary>
	public static T TilePrefab<T>(string name, Transform parent) where T : global::Tile
	{
		var go = Build.Obj(name, parent, false);
		go.tag = "DTile";
		go.AddComponent<Image>();
		go.AddComponent<BoxCollider2D>().size = new Vector2(Tile - 4, Tile);
		go.AddComponent<Rigidbody2D>();
		var zone = Build.Obj("SelectZone", go.transform);
		zone.tag = "DTile";
		zone.layer = LayerMask.NameToLayer("SELECT");
		zone.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
		var tile = go.AddComponent<T>();
		tile.Letter = Build.Label("Letter", go.transform);
		tile.LetterScore = Build.Label("LetterScore", go.transform);
		for (int i = 0; i < tile.Arrows.Length; i++)
			tile.Arrows[i] = Build.Obj("Arrow" + i, go.transform, false);
		return Build.Fill(tile);
	}

	/// <summary>A letter tile prefab: plain, or a jelly or frozen one (frozen tiles cannot be selected until their ice breaks).</summary>
	public static LetterTile LetterTilePrefab(string name, Transform parent, bool jelly = false, bool frozen = false)
	{
		var tile = TilePrefab<LetterTile>(name, parent);
		tile.bJelly = jelly;
		tile.bFrozen = frozen;
		tile.IceShard = new[] { new Sprite(), new Sprite(), new Sprite() };
		tile.Highlight.gameObject.SetActive(false);
		tile.DarkenImage.gameObject.SetActive(false);
		if (frozen)
		{
			Build.Obj("FrozenOverlay", tile.transform);
			tile.transform.Find("SelectZone").gameObject.SetActive(false);
		}
		return tile;
	}

	/// <summary>The special tiles' prefabs, by pool: each inactive under parent.</summary>
	public static GameObject SpecialTile(GobPool.TYPES type, Transform parent, GameObject rocketThrust = null)
	{
		switch (type)
		{
			case GobPool.TYPES.ROCK_TILE:
				var rock = TilePrefab<RockTile>("RockTile", parent);
				rock.RockShard = new[] { new Sprite() };
				return rock.gameObject;
			case GobPool.TYPES.WILDCARD_TILE: return TilePrefab<JokerTile>("WildcardTile", parent).gameObject;
			case GobPool.TYPES.JELLY_TILE: return LetterTilePrefab("JellyTile", parent, jelly: true).gameObject;
			case GobPool.TYPES.FROZEN_TILE: return LetterTilePrefab("FrozenTile", parent, frozen: true).gameObject;
			case GobPool.TYPES.JELLY_BOMB:
				var bomb = TilePrefab<JellyBombTile>("BalloonTile", parent);
				Build.Obj("Fuse", Build.Obj("Img", bomb.transform).transform, false);
				return bomb.gameObject;
			case GobPool.TYPES.TOY1_TILE: return TilePrefab<ToyTile>("Toy1Tile", parent).gameObject;
			case GobPool.TYPES.BLOCKER_TILE:
				var blocker = TilePrefab<BlockerTile>("BlockerTile", parent);
				blocker.isBlocker = true;   // it stays where it is put: no fall, so the falling checks skip it
				blocker.GetComponent<Rigidbody2D>().isKinematic = true;
				return blocker.gameObject;
			case GobPool.TYPES.SOLID_TILE: return TilePrefab<SolidTile>("SolidTile", parent).gameObject;
			case GobPool.TYPES.TESLA_TILE:
				var tesla = TilePrefab<TeslaTile>("TeslaTile", parent);
				tesla.Arcs = new[] { Build.Add<Image>("Arc", tesla.transform) };
				tesla.Emotes = new[] { Build.Add<Image>("Emote", tesla.transform) };
				tesla.GlowCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
				tesla.isTesla = true;
				return tesla.gameObject;
			case GobPool.TYPES.BOMB1_TILE:
				var bomb1 = TilePrefab<Bomb1Tile>("Bomb1Tile", parent);
				bomb1.isBomb1 = true;
				return bomb1.gameObject;
			case GobPool.TYPES.ROCKET_TILE:
				var rocket = TilePrefab<RocketTile>("RocketTile", parent);
				rocket.Thrust = rocketThrust;
				return rocket.gameObject;
		}
		throw new ArgumentException("not a special tile: " + type);
	}

	/// <summary>The rocket a popped rocket tile sends up: it stays in the tiles' root, outside the tile.</summary>
	public static GameObject RocketThrust(Transform parent) => Build.Add<Rocket>("Thrust", parent).gameObject.Hidden();

	/// <summary>A burst fragment (the chunks a cleared tile throws, jelly blobs, ice and rock shards).</summary>
	public static GameObject Chunk(string name, Transform parent)
	{
		var go = Build.Obj(name, parent, false);
		go.AddComponent<Image>();
		go.AddComponent<FakeGravity>();
		return go;
	}

	/// <summary>The point marker that flies from a word to the score.</summary>
	public static GameObject PointMarker(Transform parent) => Build.Fill(Build.Add<SpacePointController>("SpacePoint", parent)).gameObject.Hidden();

	static GameObject Hidden(this GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// The board as text: 7 rows of 7 cells, top row first, each a letter, '.' for an empty cell or a
	/// symbol for a special tile; beside each row the letter tiles' colours (b blue, g green, o gold,
	/// p purple; upper case for a jelly tile). A tile counts in the cell whose centre it sits within
	/// 0.3 world units of.
	/// </summary>
	public static IEnumerable<string> Text(GameObject[] tops, IEnumerable<global::Tile> tiles)
	{
		var live = tiles.Where(t => t != null && t.gameObject.activeInHierarchy).ToList();
		for (int r = 6; r >= 0; r--)
		{
			string letters = "", colours = "";
			for (int c = 0; c < 7; c++)
			{
				Vector3 centre = Cell(tops, c, r);
				var t = live.FirstOrDefault(x => Vector2.Distance(x.transform.position, centre) < 0.3f);
				letters += t == null ? '.' : Symbol(t);
				colours += t is LetterTile l && !t.IsSpecial() ? (l.bJelly ? "BGOP" : "bgop")[(int)l.mTileColor] : ' ';
			}
			yield return letters + "  " + colours.TrimEnd();
		}
	}

	/// <summary>The world centre of cell (column, row), row 0 at the bottom.</summary>
	public static Vector3 Cell(GameObject[] tops, int column, int row) => tops[column].transform.position - new Vector3(0, (6 - row) * Row, 0);

	/// <summary>One character per tile: its letter, or its kind's symbol.</summary>
	public static char Symbol(global::Tile t)
	{
		switch (t)
		{
			case LetterTile l: return l.bFrozen ? '^' : l.GetLetter().Length == 1 ? l.GetLetter()[0] : '?';
			case JokerTile _: return '*';
			case RockTile _: return '#';
			case BlockerTile _: return '!';
			case SolidTile _: return '@';
			case ToyTile _: return '"';
			case JellyBombTile _: return '$';
			case RocketTile _: return ':';
			case TeslaTile _: return '{';
			case Bomb1Tile _: return '[';
		}
		return '?';
	}
}
