/*
 * Generates and scrolls a tile level that grows to the right. AddPlan writes tile ids for new
 * chunks into plan. AddTileColumn turns one planned column at a time into live tiles and floor.
 * RemoveColumn destroys the leftmost column. Ratchet moves left, and with it the camera, behind
 * the player. DestroyLeft trims one column and, once the live width is low, plans a chunk and
 * builds columns up to the plan's edge. FillPath builds breadth-first cost maps from target tiles.
 * The queries read occupied (actors) before tiles, and Contains rejects anything left of left.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map : Oblong {
	
	/// <summary>
	/// Shared by every map; the constructor reaches gg.debugging through AddTileColumn, so this
	/// must be assigned before a Map is built.
	/// </summary>
	public static GameGod gg;
	
	/// <summary>
	/// How far right of left the player may stand before the view scrolls; e.g. player at x 12 with
	/// left 5 moves left to 7.
	/// </summary>
	public const int RATCHET_X = 5;
	public const int CHUNK_WIDTH = 8;
	public const int DEFAULT_WIDTH = 42;
	public const int DEFAULT_HEIGHT = 9;
	/// <summary>
	/// Live width at or below which DestroyLeft plans another chunk.
	/// </summary>
	public const int SPAWN_NEW_WIDTH = 28;
	/// <summary>
	/// Cost added per breadth-first ring in FillPath, so a cell three steps from the nearest target
	/// holds 30.
	/// </summary>
	public const int PATH_STEP = 10;
	
	public const float SCALE = 16f;
	public const float INV_SCALE = 1f/SCALE;


	// Public fields initializations

	public Oblong planRect;

	/// <summary>
	/// Chunks planned so far; AddPlan reads it before incrementing, so the first chunk sees 0 and
	/// difficulty rises with it.
	/// </summary>
	public int chunkCount = 0;
	public int chunkCountStart = 0;

	public float scaledHeight = DEFAULT_HEIGHT * SCALE;

	public int pathMapCount = 1;

	/// <summary>
	/// camRightTile is kept at left + camTileWidth by the constructor and Ratchet.
	/// </summary>
	public int camTileWidth;
	public int camRightTile;

	public Dictionary<Pos, Tile> tiles = new Dictionary<Pos, Tile>();
	public Dictionary<Pos, Tile> floor = new Dictionary<Pos, Tile>();
	/// <summary>
	/// Planned ids by cell, kept until RemoveColumn drops the column; a cell with no entry becomes
	/// bare floor.
	/// </summary>
	public Dictionary<Pos, Tile.ID> plan = new Dictionary<Pos, Tile.ID>();

	public Dictionary<Pos, int> path = null;
	public Dictionary<Pos, int> pathThruWall =
						new Dictionary<Pos, int>();

	/// <summary>
	/// Filled in this order by FillPath: first the map that may pass diggable walls, then the one
	/// that may not.
	/// </summary>
	public List<Dictionary<Pos, int>> pathList;

	public List<Actor> actors = new List<Actor>();
	public List<Anim> anims = new List<Anim>();

	/// <summary>
	/// Actors by cell; GetTile, EmptyNeighbours and the path code all check this before or beside
	/// tiles.
	/// </summary>
	public Dictionary<Pos, Actor> occupied = new Dictionary<Pos, Actor>();


	public Player player;
	/// <summary>
	/// Leftmost usable column; cells from x up to left still exist but Contains treats them as
	/// outside.
	/// </summary>
	public int left;

	public Map () {
		Tile.map = this;

		height = DEFAULT_HEIGHT;
		planRect = new Oblong(0, 0, 0, height);

		path = new Dictionary<Pos, int>();
		pathList = new List<Dictionary<Pos, int>>() { pathThruWall, path };

		camTileWidth = (int)(CamGod.WIDTH / SCALE);
		camRightTile = left + camTileWidth;

		// Plans 8-wide chunks until the plan reaches 42 columns: 8, 16 … 48, so six chunks and
		// chunkCount 6.
		while (planRect.width < DEFAULT_WIDTH) {
			AddPlan(CHUNK_WIDTH);
		}
		chunkCountStart = chunkCount;

		// clear the player's start
		Pos start = new Pos(2, DEFAULT_HEIGHT / 2);
		// Removes planned entries in columns 0–3 of rows 3–5 (start.y is 9/2 = 4), so the player
		// starts in open space.
		Fill(Tile.ID.NONE, 0, start.y - 1, start.x + 2, 3);

		// Builds live columns 0–41; planned columns 42–47 stay only in plan until DestroyLeft
		// builds them.
		for (int i = 0; i < DEFAULT_WIDTH; i++) {
			AddTileColumn();
		}

		player = new Player(start);
	}

	/// <summary>
	/// The x puts the view's left edge on column left; e.g. left 3 gives 48 + CamGod.HALF_WIDTH.
	/// </summary>
	public void UpdateCamTarget () {
		gg.camGod.setTarget(
			new Vector3(left * SCALE + CamGod.HALF_WIDTH,
				 8f + scaledHeight * 0.5f)
		);
	}

	/// <summary>
	/// Only moves right, so stepping back never scrolls the view back.
	/// </summary>
	public void Ratchet () {
		if (player.pos.x > left + RATCHET_X) {
			left = player.pos.x - RATCHET_X;
			camRightTile = left + camTileWidth;
			UpdateCamTarget();
		}
	}

	/// <summary>
	/// Example: from x 0, width 42, the 14th call leaves x 14, width 28; a chunk takes the plan
	/// edge from 48 to 56, and 14 columns are built, restoring width 42.
	/// </summary>
	public void DestroyLeft () {
		RemoveColumn();
		if (width <= SPAWN_NEW_WIDTH) {
			AddPlan(CHUNK_WIDTH);

			while (x + width < planRect.x + planRect.width) {
				AddTileColumn();
			}
		}
	}

	public void AddPlan (int length) {
			int newX = planRect.x + planRect.width;
			int planHeight = planRect.height;
			planRect.width += length;

			// 0.30 at chunk 0, 0.35 at chunk 5, held at 0.4 from chunk 10 on.
			float wallDensity = 0.30f + 0.010f * chunkCount;
			if (wallDensity > 0.4f) {
				wallDensity = 0.4f;
			}
	
			// Each cell becomes a wall with chance wallDensity; the sprinkles below overwrite
			// whatever cell they land on, walls included.
			Fill(Tile.ID.WALL, newX, 0, length, planHeight, wallDensity);
			Sprinkle(Tile.ID.INDESTRUCTIBLE, newX, 0, length, planHeight, 8);
			Sprinkle(Tile.ID.GEM_WALL, newX, 0, length, planHeight, 3);
			
			bool spawnNothing = false;
			if (!spawnNothing) {
				// Each following if is a separate statement, not an else-if, so types stack; e.g.
				// chunk 6 gets scouts, dodgers, peons, spikes, bomb walls and push spikes.
				Sprinkle(Tile.ID.SCOUT, newX, 0, length, planHeight, Rng.GetInt1(2) + 2);

				if (chunkCount < 2) {
						Sprinkle(Tile.ID.SCOUT, newX, 0, length, planHeight, Rng.GetInt1(2) + 1);
				} if (chunkCount > 2) {
						Sprinkle(Tile.ID.DODGER, newX, 0, length, planHeight, Rng.GetInt1(3) + 1);
				} if (chunkCount > 1) {	
					Sprinkle(Tile.ID.PEON, newX, 0, length, planHeight, Rng.GetInt1(3) + 1);
				} if (chunkCount > 3) {
					Sprinkle(Tile.ID.SPIKE, newX, 0, length, planHeight, Rng.GetInt1(1) + 1);
				} if (chunkCount > 4) {
					Sprinkle(Tile.ID.BOMB_WALL, newX, 0, length, planHeight, Rng.GetInt1(2) + 1);
				} if (chunkCount > 5) {
					Sprinkle(Tile.ID.PUSH_SPIKE, newX, 0, length, planHeight, Rng.GetInt(2));
				} if (chunkCount > 7) {
					Sprinkle(Tile.ID.GOLEM, newX, 0, length, planHeight, 1 + Rng.GetInt(2));
				} if (chunkCount > 9) {
					Sprinkle(Tile.ID.BOMB_GOLEM, newX, 0, length, planHeight, Rng.GetInt(2));
				}
				
				// PEON3 lands on odd chunks from 11 (11, 13 …); TRIBBLE on chunks 10, 13, 16 ….
				if (chunkCount > 10 && chunkCount % 2 == 1) {	
					Sprinkle(Tile.ID.PEON3, newX, 0, length, planHeight, 1);
				} if (chunkCount > 8 && chunkCount % 3 == 1) {
					Sprinkle(Tile.ID.TRIBBLE, newX, 0, length, planHeight, 1);
				}

				// Two potions per chunk, and one more in chunks 0–2.
				Sprinkle(Tile.ID.POTION, newX, 0, length, planHeight, 2);
				if (chunkCount <= 2) {
					Sprinkle(Tile.ID.POTION, newX, 0, length, planHeight, 1);
				}
			}
			
			chunkCount++;
	}

	/// <summary>
	/// random 1 sets every cell; any other value sets a cell only when Rng.GetFloat(1) comes out
	/// below it. NONE deletes plan entries rather than storing NONE, so cleared cells read as
	/// unplanned.
	/// </summary>
	public void Fill (Tile.ID id, int x, int y, int w, int h, float random = 1){
		int stopX = x + w;
		
		for (int line = y, stopY = y + h; line < stopY; line++){
			for (int col = x; col < stopX; col++){
				if (random == 1 || Rng.GetFloat(1) < random) {
					if (id == Tile.ID.NONE) {
						if (plan.ContainsKey(new Pos(col, line))) {
							plan.Remove(new Pos(col, line));
						}
					} else {
						plan[new Pos(col, line)] = id;
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks total cells at random; repeats may hit one cell twice, so fewer than total distinct
	/// cells can change.
	/// </summary>
	public void Sprinkle (Tile.ID id, int x, int y, int w, int h, int total) {
		while(total-- > 0) {
			int line = y + Rng.GetInt(h);
			int col = x + Rng.GetInt(w);
			
			plan[new Pos(col, line)] = id;
		}
	}

	/// <summary>
	/// Builds the column just right of the live area at x + width, then widens the live area by
	/// one.
	/// </summary>
	public void AddTileColumn () {
		int tileX = this.x + width;
		Tile t = null, f = null;
		Pos tilePos = new Pos();

		for (int i = 0; i < height; i++) {
			tilePos = new Pos(tileX, i);

			if (plan.ContainsKey(tilePos)) {
				t = Tile.GetTile(tilePos, plan[tilePos]);
				// Actor ids still create their object through Tile.GetTile but stay out of tiles;
				// actors are looked up only in occupied.
				if (!(t is Actor)) {
					tiles[tilePos] = t;	
				}
			}

			f = Tile.GetTile(tilePos, Tile.ID.FLOOR);
			floor[tilePos] = f;
			if (gg.debugging) {
				f.AddDebugNum();
			}
		}

		width++;
	}

	/// <summary>
	/// Kills and forgets everything in column x. Moving planRect.x and x right while shrinking both
	/// widths keeps both right edges fixed.
	/// </summary>
	public void RemoveColumn (){
		int colX = this.x;
		Pos pos = new Pos();

		for (int i = 0; i < height; i++)
		{
			pos = new Pos(colX, i);

			if (tiles.ContainsKey(pos)) {
				tiles[pos].Kill(true);
				tiles.Remove(pos);
			}

			if (plan.ContainsKey(pos)) {
				plan.Remove(pos);
			}

			if (floor.ContainsKey(pos)) {
				floor[pos].Kill(true);
				floor.Remove(pos);
			}

			if (occupied.ContainsKey(pos)) {
				occupied[pos].Kill(true);
			}
		}

		planRect.x++;
		planRect.width--;

		x++;		
		width--;
	}

	/// <summary>
	/// Actor first, then static tile; null when the cell has neither.
	/// </summary>
	public Tile GetTile (Pos p) {
		if (occupied.ContainsKey(p)) {
			return occupied[p];
		}

		if (tiles.ContainsKey(p)) {
			return tiles[p];
		}

		return null;
	}

	/// <summary>
	/// Keeps a neighbour only when it has no actor, no tile and lies inside Contains, so columns
	/// left of left are never offered.
	/// </summary>
	public List<Pos> EmptyNeighbours (Pos pos, Tile.Dir notDir = Tile.Dir.NONE) {
		List<Pos> results = new List<Pos>();

		foreach(Tile.Dir d in Tile.DIRS) {

			if (d == notDir) {
				continue;
			}

			Pos check = pos.Dir(d);

			if (occupied.ContainsKey(check)) {
				continue;
			}

			if (tiles.ContainsKey(check)) {
				continue;
			}

			if (!Contains(check)) {
				continue;
			}

			results.Add(check);
		}

		return results;
	}

	public bool ContainsTile (Pos p) {
		return occupied.ContainsKey(p) || tiles.ContainsKey(p);
	}

	public Rect GetRect (float scale) {
		return new Rect(
			x * scale,
			y * scale,
			width * scale,
			height * scale
		);
	}

	/// <summary>
	/// Flood-fills through adjacent cells whose tile, as GetTile reports it, has id find; empty
	/// cells stop the spread. The start cell is included when anything is there, whatever its id.
	/// </summary>
	public List<Tile> GetTiles(Pos start, Tile.ID find) {
		Queue<Pos> queue = new Queue<Pos>();
		queue.Enqueue(start);

		List<Tile> results = new List<Tile>();
		if (occupied.ContainsKey(start) || tiles.ContainsKey(start)) {
			results.Add(GetTile(start));
		}
		
		Dictionary<Pos, bool> visited = new Dictionary<Pos, bool>();
		visited.Add(start, true);

		while (queue.Count > 0) {
			int iters = queue.Count;

			while(iters-- > 0) {
				Pos here = queue.Dequeue();

				for (int i = 0; i < Tile.DIRS.Length; i++)
				{
					Pos neighbour = here.Dir(Tile.DIRS[i]);

					if (!Contains(neighbour)) {
						continue;
					}

					Tile res = GetTile(neighbour);
					if (res != null){
						if (res.id != find) {
							continue;
						}

						if (!visited.ContainsKey(neighbour)) {
							results.Add(res);
							visited[neighbour] = true;
							queue.Enqueue(neighbour);
						}
					}
				}
			}
		}

		return results;
	}

	/// <summary>
	/// Same flood-fill over actors only: static tiles and empty cells both stop it.
	/// </summary>
	public List<Actor> GetActors(Pos start, Tile.ID find) {
		Queue<Pos> queue = new Queue<Pos>();
		queue.Enqueue(start);

		List<Actor> results = new List<Actor>();

		if (occupied.ContainsKey(start)) {
			results.Add(occupied[start]);
		}
		
		Dictionary<Pos, bool> visited = new Dictionary<Pos, bool>();
		visited.Add(start, true);

		while (queue.Count > 0) {
			int iters = queue.Count;

			while(iters-- > 0) {
				Pos here = queue.Dequeue();

				for (int i = 0; i < Tile.DIRS.Length; i++)
				{
					Pos neighbour = here.Dir(Tile.DIRS[i]);

					if (!Contains(neighbour)) {
						continue;
					}

					if (occupied.ContainsKey(neighbour)) {
						Actor res = occupied[neighbour];

						if (res.id != find) {
							continue;
						}

						if (!visited.ContainsKey(neighbour)) {
							results.Add(res);
							visited[neighbour] = true;
							queue.Enqueue(neighbour);
						}	
					}
				}
			}
		}

		return results;
	}

	/// <summary>
	/// For each map, a breadth-first search from the active tiles in list gives every reachable
	/// cell its step count times PATH_STEP. Tiled cells block, except diggable ones in
	/// pathThruWall. Occupied cells are never entered.
	/// </summary>
	public void FillPath (List<Tile> list, List<Pos> trail = null) {

		// This loop variable hides the path field, so the comparison with pathThruWall below tests
		// the map being filled.
		foreach(Dictionary<Pos, int> path in pathList) {
			Queue<Pos> queue = new Queue<Pos>();

			for (int i = list.Count - 1; i > -1; i--) {
				Tile t = list[i];
				if (t.active) {
					queue.Enqueue(t.pos);
				}
			}
			
			int cost = 0;
			path.Clear();
			// Seeds get cost 0 before expansion, so later rings never overwrite them.
			foreach(Pos p in queue) {
				path[p] = 0;
			}
		
			while (queue.Count > 0) {
				int iters = queue.Count;

				while(iters-- > 0) {
					Pos here = queue.Dequeue();

					for (int i = 0; i < Tile.DIRS.Length; i++)
					{
						Pos neighbour = here.Dir(Tile.DIRS[i]);

						if (Contains(neighbour)) {
							if (!tiles.ContainsKey(neighbour) ||
								(path == pathThruWall &&
								tiles[neighbour].canDigThru)) {
								if (!path.ContainsKey(neighbour) &&
									!occupied.ContainsKey(neighbour)) {
										path[neighbour] = cost + PATH_STEP;
										queue.Enqueue(neighbour);
								}
							}
						}
					}
				}

				cost += PATH_STEP;
			}

			if (trail != null) {
				// The last trail entry is skipped and earlier ones are lowered by their index + 1;
				// e.g. a 3-cell trail lowers trail[1] by 2 and trail[0] by 1.
				for (int i = trail.Count - 2; i > -1; i--) {
					Pos t = trail[i];
					if (path.ContainsKey(t)) {
						path[t] -= i + 1;
					}
				}
			}
		}

		// Outside the loop, path is the field again, so the debug numbers show the map that walls
		// block.
		if (gg.debugging) {
			for (int col = x, stopX = x + width; col < stopX; col++){
				for (int line = y, stopY = y + height; line < stopY; line++){
					Pos pos = new Pos(col, line);
					if (floor.ContainsKey(pos) &&
						floor[pos].debugNum != null) {
						if (path.ContainsKey(pos)) {
							floor[pos].debugNum.SetText("" + path[pos]);
						} else {
							floor[pos].debugNum.SetText("-");
						}
					}
				}
			}
		}
	}

	public Anim AddAnim(SpriteRenderer renderer, DepthSorter depthSorter,
						Dictionary<string, AnimScene> scenes,
						string sceneSet = "idle", bool destroyOnFinish = false,
						int delayScene = 0){

		Anim anim = new Anim(renderer, depthSorter, scenes, sceneSet);
		anim.destroyOnFinish = destroyOnFinish;
		
		// A delayed anim starts on the blank sprite and holds sceneDelay for Anim to count down.
		if (delayScene > 0) {
			renderer.sprite = Lib.inst.blank;
			anim.sceneDelay = delayScene;
		}

		anims.Add(anim);
		return anim;
	}

	public Anim TempAnim(Vector3 v, string name, Dictionary<string, AnimScene> scenes,
									string sceneSet = "idle", int delayScene = 0,
									bool depthSorted = true,
									float zPos = 0, string layer = "tile"){
		SpriteRenderer sr = gg.CreateSpriteObj(Lib.inst.blank, v, layer,
									name, null, depthSorted);

		// DepthSorter.last is read straight after CreateSpriteObj and used as this sprite's
		// sorter; its y is lowered by zPos.
		if (depthSorted) {
			DepthSorter.last.zPos = zPos;
			DepthSorter.last.y = sr.transform.localPosition.y - zPos;
		}

		return AddAnim(sr, depthSorted? DepthSorter.last:null,
					scenes, sceneSet, true, delayScene);
	}

	/// <summary>
	/// Returns the last free cell before a boundary, tile or actor, which is pos itself when the
	/// first step is blocked. The do-while stops after at most 101 steps.
	/// </summary>
	public Pos DashDest(Pos pos, Tile.Dir dir) {
		Pos old = pos, cur = pos;

		int limit = 0;
		do {
			old = cur;
			cur = cur.Dir(dir);

			if (!Contains(cur)
				|| tiles.ContainsKey(cur)
				|| occupied.ContainsKey(cur)) {
					break;
				}
		} while (limit++ < 100);

		return old;
	}

	/// <summary>
	/// Counts neighbouring threats. Dodgers and golems never count. Spikes, tribbles and push
	/// spikes count when facing pos and not harmless. Stars always count; these skip the dash
	/// check.
	/// </summary>
	public bool DashSafe (Pos pos, Tile.Dir dir){
		int needed = 0;
		for (int i = 0; i < Tile.DIRS.Length; i++)
		{
			Tile.Dir d = Tile.DIRS[i];
			Pos check = pos.Dir(d);

			if (occupied.ContainsKey(check)) {
				Actor a = occupied[check];
				switch (a.id) {
				case Tile.ID.BOMB_GOLEM:
				case Tile.ID.GOLEM:
				case Tile.ID.DODGER:
					continue;

				case Tile.ID.PUSH_SPIKE:
				case Tile.ID.TRIBBLE:
				case Tile.ID.SPIKE:
					if (a.dir == Tile.FLIP_DIR[d]
						&& !a.harmless) {
						needed++;
					}
					continue;

				case Tile.ID.STAR:
				case Tile.ID.PUSH_STAR:
					needed++;
					continue;

				// Peons, and scouts facing pos, count but are cancelled when they sit in the dash
				// direction; e.g. one peon ahead gives 1 − 1 = 0, safe.
				case Tile.ID.PEON3:
				case Tile.ID.PEON:
					needed++;
					break;

				case Tile.ID.SCOUT:
					if (a.dir == Tile.FLIP_DIR[d]) {
						needed++;
					} else {
						continue;
					}
					break;
				}

				// Actors of other ids reach this check without adding, so one in the dash
				// direction makes needed −1 and the result false.
				if (dir == d) {
					needed--;
				}
			}
		}

		return needed == 0;
	}

	/// <summary>
	/// A tiled cell is never dangerous. A non-player actor on pos counts if its dangerMove is set,
	/// or if it faces against dir and isn't harmless. Otherwise, as when the player stands there,
	/// the neighbours are checked.
	/// </summary>
	public bool Danger(Pos pos, Tile.Dir dir) {
		int danger = 0;

		if (tiles.ContainsKey(pos)) {
			return false;
		}

		if (occupied.ContainsKey(pos) && occupied[pos] != player) {
			Actor actor = occupied[pos];
			if (actor.dangerDir
				&& actor.dir == Tile.FLIP_DIR[dir]
				&& !actor.harmless) {
				danger++;
			} if (actor.dangerMove) {
				danger++;
				}
		} else {
			for (int i = 0; i < Tile.DIRS.Length; i++) {
				Tile.Dir d = Tile.DIRS[i];
				Pos check = pos.Dir(d);

				if (occupied.ContainsKey(check)) {
					Actor a = occupied[check];
					if (a.harmless) {
						continue;
					}

					// Harmless neighbours were skipped above; stars and peons count always, the
					// rest only when facing pos.
					switch (a.id) {
					case Tile.ID.STAR:
					case Tile.ID.PEON3:
					case Tile.ID.PEON:
						danger++;
						break;

					case Tile.ID.PUSH_SPIKE:
					case Tile.ID.TRIBBLE:
					case Tile.ID.SPIKE:
					case Tile.ID.SCOUT:
						if (a.dir == Tile.FLIP_DIR[d]) {
							danger++;
						} else {
							continue;
						}
						break;
					}
				}
			}
		}

		return danger > 0;
	}

	/// <summary>
	/// Affects every in-bounds neighbour but the one at FLIP_DIR[dir]. An actor there takes the hit
	/// in place of any tile. Indestructible tiles are neither hit nor given a blast effect.
	/// </summary>
	public void Blast(Pos pos, Tile.Dir dir) {
		Tile.Dir flip = Tile.FLIP_DIR[dir];

		for (int i = 0; i < Tile.DIRS.Length; i++) {
			Tile.Dir d = Tile.DIRS[i];
			if (flip == d) {
				continue;
			}

			Pos check = pos.Dir(d);
			if (Contains(check)) {
				Tile t = null;
				tiles.TryGetValue(check, out t);

				if (occupied.ContainsKey(check)) {
					occupied[check].Hit(d);
				} else if (t != null && t.id != Tile.ID.NONE
					&& t.id != Tile.ID.INDESTRUCTIBLE) {
						t.Hit(d);
				}

				if (t == null || t.id != Tile.ID.INDESTRUCTIBLE) {
					TempAnim(Tile.ScreenVec(check), "blast",
								Lib.inst.blastScenes,
								"idle", 0, true, 0, "fx");
				}
			}
		}
		
		TempAnim(Tile.ScreenVec(pos), "blast",
					Lib.inst.blastScenes,
					"idle", 0, true, 0, "fx");
	}

	/// <summary>
	/// Narrows the rectangle to columns from left on, so movement, paths and blasts ignore the
	/// columns kept to the left of left.
	/// </summary>
	public override bool Contains(int x, int y) {
		return x >= left && base.Contains(x, y);
	}

	public override bool Contains(Pos p) {
		return p.x >= left && base.Contains(p);
	}

}
