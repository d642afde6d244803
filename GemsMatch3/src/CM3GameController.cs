/*
 * Runs a match-three board on a square grid of pooled jewel objects, stored in jewelMapPosition
 * with the column as the first index and the row as the second. Each frame OnUpdateManager waits
 * for moving jewels and the drop delay to finish. It then checks cascades, validates the last
 * swap, or reads a mouse drag between two adjacent cells. A swap that forms no run is swapped
 * back; otherwise RemoveTriplets scores and removes runs, CheckForFallingJewels shifts columns and
 * refills them from above, and CheckForCascades repeats this until the board is stable and has a
 * move. Removed runs light background tiles, and the game finishes once every tile is fully faded
 * in.
 */
using System.Collections.Generic;
using UnityEngine;

public class CM3GameController : CDralaviaManagerBase
{
	/// <summary>
	/// Hides the base Instance and looks this manager up in the master manager's registry on every
	/// access, so nothing is cached here.
	/// </summary>
	public static new CM3GameController Instance
	{
		get
		{
			return CDralaviaMasterManager .Instance.Get<CM3GameController>();
		}
	}

	/// <summary>
	/// Direction codes passed to CM3Jewel.Move; J_DOWN moves toward higher row indices, which is
	/// why spawned jewels start at negative rows and are moved J_DOWN into place.
	/// </summary>
	private const int J_LEFT  = 1;
	private const int J_RIGHT = 2;
	private const int J_DOWN  = 3;
	private const int J_UP    = 4;

	/// <summary>
	/// Number of jewels still animating; OnUpdateManager does no game logic while it is above zero.
	/// </summary>
	public int					 currentlyMovingJewels;
	protected BState			 theBoardState;
	public bool					 isActive;
	protected bool				 canSwap;
	
	private bool					needToDropJewels;
	private GameObject				SelectedJewel;
	/// <summary>
	/// Jewels playing their death animation; they stay out of the board map and return to their
	/// pool only once they deactivate themselves in OnLateUpdateManager.
	/// </summary>
	LinkedList<GameObject>						 dyingJewels = new LinkedList<GameObject>();
	/// <summary>
	/// The jewel currently highlighted as a hint, cleared on mouse release.
	/// </summary>
	private CM3Jewel				 tip;
	private bool					 needToCheckCascades;
	private bool					 mouseLeftDown;
	
	private GameObject[]				 jewels;
	/// <summary>
	/// One pool per jewel prefab; a jewel's pool index is the number after "jewel" in its name.
	/// </summary>
	private List<CM3ObjectPool<GameObject>> jewelPools;
	private GameObject[,]			jewelMapPosition;
	private CM3BackgroundTile[,]	backgroundTiles;
	
	private theSwap					swapping;
	private bool					validateSwap;
	private int						boardSize = 0;
	private float					currentDelayDrop;
	private List<GameObject>		hintJewels;
	private float					hintTimer;

	protected int					 mouseClickX;
	protected int					 mouseClickY;
	private bool					 mouseWasReleased;

	public Transform TheBoard;

	/// <summary>
	/// Setting the count to zero snaps every jewel to its grid cell, so any drift in the animations
	/// is corrected once all movement has ended.
	/// </summary>
	public int CurrentlyMovingJewels
	{
		get { return currentlyMovingJewels; }
		set 
		{
			currentlyMovingJewels = value;
			
			if (currentlyMovingJewels == 0)
			{
				ValidateJewelPositions();
			}
		}
	}

	/// <summary>
	/// Only PLAYING and SWAPPING let OnUpdateManager reach input handling; RESETING stops the whole
	/// update while the board is rebuilt.
	/// </summary>
	public enum BState
	{
		PLAYING,
		DROP_JEWELS,
		SWAPPING,
		RESETING
	}
	
	public CM3BackgroundTile[,]			BackgroundTiles { get { return backgroundTiles; } }
	public GameObject[,]				JewelBoard { get { return jewelMapPosition; } }
	
	/// <summary>
	/// The two cells of a drag: A is where the press started and B is the cell under the cursor
	/// now; -1 marks an unset cell.
	/// </summary>
	private struct theSwap
	{
		public bool twiceClick;
		public int	jewelAx;
		public int	jewelAy;
		public int	jewelBx;
		public int	jewelBy;
		public bool isActive;
		
		public void Init()
		{
			jewelAx = jewelAy = -1;
			jewelBx = jewelBy = -1;
			isActive = false;
			twiceClick = false;
		}
	}
	
	/// <summary>
	/// The order matters: TheBoard must be found before InitBackgroundTiles searches its children,
	/// and the tiles and jewel map must exist before Reset fills and scans them.
	/// </summary>
	protected override void OnAddManager()
	{
		CAudioManager .Instance.Play("msc_m3_jeweled",PlayType.Loop);
		InitJewelPools();
		TheBoard = GameObject.Find("ScenePrefab/TheBoard/GameObject/PlayObjects").transform;
		boardSize = CM3Globals.boardSize;
		// A board smaller than 3 could never hold a run of three, so the size is clamped up.
		if (boardSize < 3) boardSize = 3;
		InitBackgroundTiles();
		jewelMapPosition = new GameObject[boardSize, boardSize];
		SelectedJewel = GameObject.Find("ScenePrefab/Selection");
		CM3StarAnimation.InitPool();
		Reset();
		isActive = false;
		introduction = GameObject.Find("Introduction");
	}

	/// <summary>
	/// Builds one background tile per cell at local position (column, row), the same coordinates
	/// the jewels use, so backgroundTiles[x, y] sits behind jewelMapPosition[x, y].
	/// </summary>
	private void InitBackgroundTiles()
	{
		backgroundTiles = new CM3BackgroundTile[boardSize, boardSize];
		Transform parent	= TheBoard.FindChild("BackgroundTiles");
		
		GameObject background = (GameObject)Resources.Load("Prefabs/Items/Background");
		background.GetComponent<CM3BackgroundTile>().InitForthAlpha();
		
		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
			{
				GameObject temp;
				temp = (GameObject)Object.Instantiate(background);
				temp.transform.parent = parent;
				temp.transform.localPosition = new Vector3(i, j, 0);
				temp.transform.localScale = Vector3.one;
				backgroundTiles[i, j] = temp.GetComponent<CM3BackgroundTile>();
			}
	}
	
	/// <summary>
	/// Loads the five prefabs jewel0 to jewel4 and builds a pool for each one; the pool index must
	/// equal the prefab number because RemoveJewelAtPosition parses that number from the name to
	/// pick the pool.
	/// </summary>
	private void InitJewelPools()
	{
		jewels = new GameObject[5];
		
		for (int i = 0; i < jewels.Length; ++i)
		{
			jewels[i] = (GameObject)Resources.Load("Prefabs/Items/jewel" + i);
		}
		
		jewels[0].GetComponent<CM3Jewel>().InitDefaultScale();
		jewelPools = new List<CM3ObjectPool<GameObject>>();
		
		for (int i = 0; i < jewels.Length; ++i)
		{
			CM3ObjectPool<GameObject> pool = new CM3ObjectPool<GameObject>(new GameObjectGenerator(jewels[i]));
			jewelPools.Add(pool);
		}
	}
	
	
	/// <summary>
	/// Returns every jewel straight to its pool with no death animation, then fills the grid column
	/// by column, starting from row 0.
	/// </summary>
	private void ResetJewels()
	{
		for (int j = 0; j < boardSize; j++)
			for (int i = 0; i < boardSize; i++)
				RemoveJewelAtPosition(i,j);
		
		for (int j = 0; j < boardSize; j++)
			for (int i = 0; i < boardSize; i++)
			{
				GameObject go;
				go = jewelPools[Random.Range(0, jewels.Length)].ActiveObject();
				go.GetComponent<CM3Jewel>().Reset();
				go.transform.position = new Vector3(i, j, 0);
				go.transform.rotation = jewels[0].transform.localRotation;
				// Unity names instances with a "(Clone)" suffix; stripping it leaves the plain
				// prefab name, which the match checks compare and RemoveJewelAtPosition parses.
				go.name = go.name.Replace("(Clone)", "");
				jewelMapPosition[i, j] = go;
				go.transform.parent = TheBoard;
				go.transform.localPosition = new Vector3(i, j, 0);
				go.GetComponent<CM3Jewel>().Reset();

				// Only this cell has changed on a board that had no runs, so rerolling this cell
				// until CountMatch3 reports zero keeps the starting board free of runs.
				while(CountMatch3() != 0)
				{
					RemoveJewelAtPosition(i,j);
					go = jewelPools[Random.Range(0,jewels.Length)].ActiveObject();
					go.GetComponent<CM3Jewel>().Reset();
					go.transform.position = new Vector3(i, j, 0);
					go.transform.rotation = jewels[0].transform.localRotation;
					go.name = go.name.Replace("(Clone)", "");
					jewelMapPosition[i, j] = go;
					go.transform.parent = TheBoard;
					go.transform.localPosition = new Vector3(i, j, 0);
					go.GetComponent<CM3Jewel>().Reset();
				}
			}
	}

	/// <summary>
	/// Returns the jewel to its pool at once, unlike RemoveJewelAt, which plays Die first; the type
	/// comes from the name, e.g. "jewel3" gives pool 3.
	/// </summary>
	private void RemoveJewelAtPosition(int x, int y)
	{
		if (!IsJewelAt(x, y)) return;
		GameObject go = jewelMapPosition[x, y];
		int type = int.Parse(go.name.Substring(5));
		jewelPools[type].ReturnObject(go);
		go.SetActive(false);
		jewelMapPosition[x, y] = null;
	}

	public void ResetGame()
	{
		Reset();
		CM3GameProgressManager.Instance.Reset();
		CM3FinishManager.Instance.Reset();
		CM3FinishManager.Instance.ProgressDisplayRoot.SetActive(true);
		CM3EndscreenManager.Instance.Reset();
		CM3HighscoreManager.Instance.Reset();
		CM3OptionManager.Instance.Reset();
	}

	public void SetActive(bool active)
	{
		isActive = active;
	}
	
	/// <summary>
	/// Moves stay blocked while the board is in RESETING; after the jewels are rebuilt, the state
	/// is set to PLAYING.
	/// </summary>
	public void Reset()
	{
		theBoardState			= BState.RESETING;
		mouseClickY				= -1;
		mouseClickX				= -1;
		numberCascades			= 1;
		currentlyMovingJewels	= 0;
		needToDropJewels		= false;
		validateSwap			= false;
		hintTimer				= 0;
		isActive				= true;
		canSwap					= true;
		// Must be allocated before HowManyMovesLeft below, because that method clears and refills
		// this list.
		hintJewels				= new List<GameObject>(16);
		mouseWasReleased		= false;
		
		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
			{
				backgroundTiles[i, j].SetVisible(false);
				backgroundTiles[i,j].fadeOutFront = false;
			}
		
		// Rebuilds the whole board until at least one swap would make a run, so play never starts
		// with no moves.
		do
		{
			ResetJewels();
			movesLeft = HowManyMovesLeft();
		}
		while(movesLeft == 0);

		theBoardState = BState.PLAYING;
	}
	
	public void ResetTiles()
	{
		for (int i = 0; i < boardSize; i++)
				for (int j = 0; j < boardSize; j++)
				{
					backgroundTiles[i, j].SetVisible(false);
					backgroundTiles[i,j].fadeOutFront = false;
				}
	}

	/// <summary>
	/// Disables play and moves every jewel to local y 30 instead of returning it to a pool; each
	/// cell must hold a jewel here.
	/// </summary>
	public void ClearBoard()
	{
		isActive = false;
		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
				jewelMapPosition[i, j].transform.localPosition = new Vector3(0, 30, 0);
	}
	
	/// <summary>
	/// Used when no moves remain: every current jewel plays its death animation, and a fresh board
	/// that has a move is built.
	/// </summary>
	private void PopulateWithNewJewels()
	{
		CurrentlyMovingJewels	= 0;
		theBoardState			= BState.PLAYING;
		needToDropJewels		= false;
		canSwap					= true;
		
		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
			{
				if(IsJewelAt(j,i))
				{
					GameObject go = jewelMapPosition[j, i];
					CM3Jewel jewelScript = go.gameObject.GetComponent<CM3Jewel>();
					jewelMapPosition[j, i]	= null;
					jewelScript.Die();
					dyingJewels.AddLast(go);
				}
			}
		
		do
		{
			ResetJewels();
			movesLeft = HowManyMovesLeft();
		}
		while(movesLeft == 0);

		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
			{
				GameObject go = jewelMapPosition[j, i];
				CM3Jewel jewelScript = go.gameObject.GetComponent<CM3Jewel>();
				// Each new jewel is lifted boardSize rows above its cell and then moved J_DOWN by
				// boardSize, so the whole board drops in; e.g. on an 8 board, a jewel for row 2
				// starts at row -6.
				go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y - boardSize, go.transform.localPosition.z);
				jewelScript.Move(J_DOWN, boardSize);
			}
	}
	
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		
		if(theBoardState == BState.RESETING)
		{
			return;
		}

		UpdateJewelRemains();
		
		if (!isActive)
		{
			return;
		}

		if(CurrentlyMovingJewels > 0)
		{
			return;
		}
		
		// After RemoveTriplets, this delay runs out before anything falls, so the removed jewels'
		// animations can play first.
		if (currentDelayDrop > 0)
		{
			currentDelayDrop -= Time.deltaTime;
			return;
		}
		
		if (CurrentlyMovingJewels > 0)
		{
			theBoardState = BState.DROP_JEWELS;
		}
		else
		{
		
			// The game ends on the background tiles: once every tile is fading in or faded in, the
			// front layers fade out and the timer stops, and play finishes only when every tile is
			// fully faded in.
			if (IsBackgroundFullyActivating())
			{
				FadeFrontOfBackgroundTilesOut();
				CM3GameProgressManager.Instance.StopTimer = true;
				if(IsBackgroundFullyActivated())
				{
					CM3GameProgressManager.Instance.Finished = true;
				}
				return;
			}

			// Set by CheckForFallingJewels, so after each drop the board is checked again for new
			// runs before input is handled.
			if (needToCheckCascades)
			{
				CheckForCascades();
				needToCheckCascades = false;
			}
			else
			{
				// The jewels were swapped in the map on release; after the swap animation ends, a
				// swap with no run is swapped back by calling SwapJewels again with the same
				// cells.
				if (validateSwap)
				{
					int ret = CountMatch3();
					if (ret == 0)
					{
						SwapJewels(swapping);
						CAudioManager.Instance.Play("sfx_m3_jeweled_switchwrong");
					}
					else
					{
						CM3AudioHandler.Instance.playNext = true;
						RemoveTriplets();
						CAudioManager.Instance.Play("sfx_m3_jeweled_switch");
					}
					validateSwap = false;
				}
				
				if (swapping.isActive)
					theBoardState = BState.SWAPPING;
				else
					theBoardState = BState.PLAYING;
			}
		}
		
		if( theBoardState != BState.PLAYING && theBoardState != BState.SWAPPING)
			return;
	
		if( theBoardState == BState.PLAYING )
		{
			// Idle time in PLAYING builds up until a random valid move is highlighted;
			// HowManyMovesLeft and ShowRandomHint reset the timer.
			hintTimer += Time.deltaTime;
			if (hintTimer >= CM3Globals.hintDelay)
			{
				ShowRandomHint();
			}
		}
		
		// Input is ignored until the button has been seen up at least once, so a press still held
		// from before a reset or a cancelled drag cannot start a swap.
		if (!mouseWasReleased)
		{
			mouseWasReleased = !Input.GetMouseButton(0);
		}
		
		HandleInput();
		HandleInputReleased();
		
		if (needToDropJewels && currentDelayDrop <= 0)
		{
			needToDropJewels = false;
			CheckForFallingJewels();
		}
	}
	
	protected override void OnLateUpdateManager()
	{
		base.OnLateUpdateManager();
		foreach (CM3ObjectPool<GameObject> pool in jewelPools)
		{
			pool.Update(CM3Jewel.UPDATE);
		}
		// The list is copied first because jewels are removed from it inside the loop, and
		// changing a LinkedList while a foreach runs over it throws.
		GameObject[] dying = new GameObject[dyingJewels.Count];
		dyingJewels.CopyTo(dying, 0);
		foreach (GameObject jewel in dying)
		{
			CM3Jewel script = jewel.GetComponent<CM3Jewel>();
			script.OnUpdate();
			if (!jewel.activeSelf)
			{
				dyingJewels.Remove(jewel);
				jewelPools[script.jewelNumber].ReturnObject(jewel);
			}
		}
	}

	/// <summary>
	/// On release, a drag that reached a different cell is swapped only if IsLegalSwap accepts it,
	/// which rules out diagonals; either way the selection is cleared and the marker is parked at a
	/// local position outside the grid.
	/// </summary>
	private void HandleInputReleased()
	{
		if (canSwap && Input.GetMouseButtonUp(0))
		{
			if (tip)
			{
				tip.Alpha = false;
				tip = null;
			}
			
			if (theBoardState == BState.SWAPPING)
			{
				if (mouseClickX != swapping.jewelAx || mouseClickY != swapping.jewelAy)
				{
					if(!IsLegalSwap())
					{
						swapping.isActive = false;
						theBoardState = BState.PLAYING;
					}
					else if(!swapping.twiceClick)
					{
						swapping.isActive = false;
						SwapJewels(swapping);
						validateSwap =	true;
					}
				}
				
				mouseLeftDown = false;
				mouseClickY = -1;
				mouseClickX = -1;
				SelectedJewel.transform.localPosition = new Vector3(-6,-6, -1.02f);
			}
		}
	}
	
	/// <summary>
	/// Each frame the button is held, the clicked cell is read from the hit object's local position
	/// by truncation; the first held frame fixes cell A and later frames update cell B.
	/// </summary>
	private void HandleInput()
	{
		if (mouseWasReleased)
		{
			if (Input.GetMouseButton(0))
			{
				Ray theRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(theRay, out hit, 30))
				{
					if (hit.transform.tag == "BoardItem")
					{
						mouseClickX = (int)hit.transform.localPosition.x;
						mouseClickY = (int)hit.transform.localPosition.y;
						SelectedJewel.transform.position = new Vector3(hit.transform.position.x, hit.transform.position.y, -1.02f);
						CAudioManager.Instance.Play("sfx_m3_jeweled_select");
					}
					else
					{
						mouseClickY = -1;
						mouseClickX = -1;
						SelectedJewel.transform.localPosition = new Vector3(-6,-6, -1.02f);
					}
				}	
			}
			
			if (canSwap)
			{
				if (mouseClickX > -1 && Input.GetMouseButton(0))
				{
					if (!mouseLeftDown)
					{
						swapping.Init();
						swapping.jewelAx = mouseClickX;	
						swapping.jewelAy = mouseClickY;
						mouseLeftDown = true;
					}
					else
					{
						swapping.jewelBx = mouseClickX;	
						swapping.jewelBy = mouseClickY;
						int diffx = swapping.jewelAx - swapping.jewelBx;
						int diffy = swapping.jewelAy - swapping.jewelBy;
						
						
						// Dragging more than one cell away in either axis cancels the swap and
						// requires a new press.
						if (Mathf.Abs(diffx) > 1 || Mathf.Abs(diffy) > 1)
						{
							swapping.isActive = false;
							mouseLeftDown = false;
							theBoardState = BState.PLAYING;
							mouseWasReleased = false;
							SelectedJewel.transform.localPosition = new Vector3(-6,-6, -1.02f);
						}
						else if (diffx != 0 || diffy != 0)
						{
							theBoardState = BState.SWAPPING;
							swapping.isActive = true;
						}
						else
						{
							theBoardState = BState.PLAYING;
							swapping.isActive = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks a random jewel from the pairs that HowManyMovesLeft found; while a hint is already
	/// shown, only the timer is reset.
	/// </summary>
	private void ShowRandomHint()
	{
		if (hintJewels.Count == 0)
		{
			return;
		}
		if( tip )
		{
			hintTimer = 0;
			return;
		}
		
		if (!tip)
		{
			GameObject randomHint = hintJewels[Random.Range(0, hintJewels.Count)];
			tip = randomHint.gameObject.GetComponent<CM3Jewel>();
			tip.Alpha = true;
		}
		hintTimer = 0;
	}
	
	public void DeactivateTip()
	{
		if (tip != null)
		{
			tip.Alpha = false;
		}
	}

	/// <summary>
	/// Starts both move animations and exchanges the two map entries at once, so match checks see
	/// the new layout before the animation ends; A gets J_RIGHT when its column is larger than B's,
	/// and J_UP when its row is larger.
	/// </summary>
	private void SwapJewels(theSwap swap)
	{
		int dirA;
		int dirB;

		if (swap.jewelAx > swap.jewelBx)
		{
			dirA = J_RIGHT;
			dirB = J_LEFT;
		}
		else if (swap.jewelBx > swap.jewelAx)
		{
			dirA = J_LEFT;
			dirB = J_RIGHT;
		}
		else if (swap.jewelAy > swap.jewelBy)
		{
			dirA = J_UP;
			dirB = J_DOWN;
		}
		else
		{
			dirA = J_DOWN;
			dirB = J_UP;
		}

		CM3Jewel jewelScript = jewelMapPosition[swap.jewelAx, swap.jewelAy].gameObject.GetComponent<CM3Jewel>();
		jewelScript.Move(dirA);
		jewelScript = jewelMapPosition[swap.jewelBx, swap.jewelBy].gameObject.GetComponent<CM3Jewel>();
		jewelScript.Move(dirB);
		GameObject aux					= jewelMapPosition[swap.jewelAx, swap.jewelAy];
		jewelMapPosition[swap.jewelAx, swap.jewelAy]	= jewelMapPosition[swap.jewelBx, swap.jewelBy];
		jewelMapPosition[swap.jewelBx, swap.jewelBy]	= aux;
	}
	
	
	/// <summary>
	/// True only when both cells are set, both hold jewels, and they differ by exactly one step in
	/// one axis, e.g. (2,3) and (3,3) but not (2,3) and (3,4).
	/// </summary>
	public bool IsLegalSwap()
	{
		if ((swapping.jewelAx >= 0) && (swapping.jewelBx >= 0))
		{
			if (jewelMapPosition[swapping.jewelAx, swapping.jewelAy] == null || jewelMapPosition[swapping.jewelBx, swapping.jewelBy] == null)
			{
				return false;
			}

			int	diffx = swapping.jewelAx - swapping.jewelBx;
			int diffy = swapping.jewelAy - swapping.jewelBy;
			
			if ((Mathf.Abs(diffx) > 1) || (Mathf.Abs(diffy) > 1))
			{
				return false;
			}

			if (((Mathf.Abs(diffx) == 1) && (diffy == 0)) || ((Mathf.Abs(diffy) == 1) && (diffx == 0)))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counts empty cells in column x from row y, toward row 0 when checkUp is set and toward the
	/// last row otherwise, stopping at the first jewel; e.g. rows 6 and 5 empty with a jewel at 4,
	/// checkUp from 6 gives 2.
	/// </summary>
	int HowBigHoleAt(int x, int y, bool checkUp)
	{
		int answer = 0;
		
		if(checkUp)
		{
			for(int i = y; i >= 0; i--)
			{
				if(IsJewelAt(x,i))
					break;
				answer++;
			}
		}
		else
		{
			for(int i = y; i < boardSize; i++)
			{
				if(IsJewelAt(x,i))
					break;
				answer++;
			}
		}
		
		return answer;
	}
	
	/// <summary>
	/// Moves rows y down to 0 of column x down by slots and clears the cells they leave; the loop
	/// runs from y toward 0 so no jewel is overwritten before it has moved.
	/// </summary>
	private void ShiftJewelsDown(int x, int y, int slots)
	{
		for(int i = y; i >= 0; i--)
		{
			jewelMapPosition[x, i + slots] = jewelMapPosition[x, i];
			
			if (jewelMapPosition[x, i + slots] != null)
			{
				CM3Jewel jewelScript = jewelMapPosition[x, i + slots].GetComponent<CM3Jewel>();
				jewelScript.Move(J_DOWN, slots);
			}
			jewelMapPosition[x, i] = null;
		}
	}
	
	/// <summary>
	/// Scans each column from the last row toward row 1; at a hole, j is moved to just above it,
	/// that part is shifted down, and j is restored. E.g. rows 5 and 6 empty on an 8 board: rows 4
	/// to 0 move to 6 to 2.
	/// </summary>
	public void CheckForFallingJewels()
	{
		for(int i = 0; i < boardSize; i++)
		{
			int tiles = 0;
			for(int j = boardSize - 1; j > 0; j--)
			{
				if(!IsJewelAt(i,j))
				{
					int slotsDown = HowBigHoleAt(i,j, true);
					tiles += slotsDown;
					// If the hole reaches row 0, j becomes -1 and ShiftJewelsDown does nothing,
					// which leaves the whole empty run for the refill loop below.
					j -= slotsDown;
					ShiftJewelsDown(i,j,slotsDown);
					j+=slotsDown;
					
					needToCheckCascades	= true;
				}
			}
		}
		
		// After shifting, any empty cells in a column start at row 0, so that run is refilled;
		// with slotsDown 2, new jewels start at rows -2 and -1 and move down 2 rows to rows 0 and
		// 1.
		for(int i = 0; i < boardSize; i++)
		{
			if(!IsJewelAt(i,0))
			{
				int slotsDown = HowBigHoleAt(i,0,false);
				
				for(int j = 0; j < slotsDown; j++)
				{
					GameObject go;
					go = jewelPools[Random.Range(0, jewels.Length)].ActiveObject();
					go.transform.position = new Vector3(i, j - slotsDown, -1);
					go.transform.rotation = jewels[0].transform.localRotation;
					go.name = go.name.Replace("(Clone)", "");
					go.transform.parent = TheBoard;
					go.transform.localPosition = new Vector3(i, j - slotsDown, 0);
					go.GetComponent<CM3Jewel>().Reset();
					
					CM3Jewel jewelScript = go.gameObject.GetComponent<CM3Jewel>();
					
					jewelScript.Move(J_DOWN, slotsDown);
					
					jewelMapPosition[i, j] = go;
					needToCheckCascades	= true;
				}
			}
		}
	}

	private int movesLeft = 0;
	/// <summary>
	/// Runs after each drop; the cascade number rises first, so the first cascade after a swap
	/// plays the dissolve sound with suffix 2. A stable board re-enables swaps and reshuffles if no
	/// move is left.
	/// </summary>
	public void CheckForCascades()
	{
		++numberCascades;
		int triplets = RemoveTriplets();

		if (triplets == 0)
		{
			canSwap = true;
			numberCascades = 1;
			movesLeft = HowManyMovesLeft();
			if(movesLeft == 0)
			{
				PopulateWithNewJewels();
			}
		}
		else
		{
			theBoardState = BState.DROP_JEWELS;
		}
	}

	///// Jewel Management
	public bool IsJewelAt(int x, int y)
	{
		// Out-of-range coordinates count as empty, so neighbour checks at the edges need no bounds
		// checks of their own.
		if (x < 0 || y < 0 || x > boardSize - 1 || y > boardSize - 1) return false;
		return (jewelMapPosition[x, y] != null) ? true : false;
	}

	public void RemoveJewelAt(int x, int y)
	{
		if (!IsJewelAt(x, y)) return;
		GameObject go = jewelMapPosition[x, y];
		jewelMapPosition[x, y]	= null;
		CM3Jewel jewelScript	= go.gameObject.GetComponent<CM3Jewel>();
		jewelScript.Die();
		dyingJewels.AddLast(go);
	}
	private void ValidateJewelPositions()
	{
		for (int i = 0; i < boardSize; i++)
			for (int j = 0; j < boardSize; j++)
				ValidateJewelPositions(jewelMapPosition[i, j], i, j);
	}
	
	/// <summary>
	/// Compares the jewel's rounded local position with its cell and snaps it to (x, y) when either
	/// axis differs, keeping its z.
	/// </summary>
	private void ValidateJewelPositions(GameObject go, int x, int y)
	{
		if (go == null)
		{
			CDralaviaDebug.LogWarning("No jewel at " + x+","+y);
			return;
		}
		
		int roundedX = Mathf.RoundToInt(go.transform.localPosition.x);
		int roundedY = Mathf.RoundToInt(go.transform.localPosition.y);
		
		if (roundedX != x)
		{
			go.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
			CDralaviaDebug.LogWarning("Wrong x, correcting " + go.transform.localPosition.x + " to " + x);
		}
		if (roundedY != y)
		{
			go.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
			CDralaviaDebug.LogWarning("Wrong y, correcting " + go.transform.localPosition.y + " to " + y);
		}
	}
	
	///////////// intro
	
	private GameObject	introduction;
	
	public void ShowIntroduction()
	{
		introduction.SetActive(true);
	}
	
	public void CloseIntroduction()
	{
		introduction.SetActive(false);
		ResetGame();
	}
	
	public void UpdateJewelRemains()
	{
	}
	
	
	private int			numberCascades	= 1;
	private bool[,]		markedForRemoval;
	
	public int CountMatch3()
	{
		return CountMatch3And4();
	}
	
	/// <summary>
	/// Counts, over rows and then columns, each jewel that extends a same-name run to length 3 or
	/// more, so a run of 4 adds 2 and a run of 5 adds 3; the result is a count of extensions, not
	/// of runs.
	/// </summary>
	private int CountMatch3And4()
	{
		int matches = 0;
		for(int i = 0; i < boardSize; i++)
		{
			int size	= 1;
			
			for (int j = 1; j < boardSize; j++)
			{
				if(IsJewelAt(j,i) && IsJewelAt(j-1,i) && jewelMapPosition[j,i].name == jewelMapPosition[j-1,i].name)
				{
					size++;
					if(size >= 3)
					{
						matches ++;
					}
				}
				else
				{
					size = 1;
				}
				
			}
		}
		
		for(int i = 0; i < boardSize; i++)
		{
			int size	= 1;
			
			for (int j = 1; j < boardSize; j++)
			{
				if(IsJewelAt(i,j) && IsJewelAt(i,j-1) && jewelMapPosition[i,j].name == jewelMapPosition[i,j-1].name)
				{
					size++;
					if(size >= 3)
					{
						matches ++;
					}
				}
				else
				{
					size = 1;
				}
			}
		}
		return matches;
	}
	
	/// <summary>
	/// Picks a spawn from the statistic for 3, 4, or 5 and more jewels, and places it and a star at
	/// the run's second jewel, start+1.
	/// </summary>
	private void ScoreMatch3(int jewelCount, int start, int end, int lineRow, bool horizontal)
	{
		GameObject equipSpawner = null;
		switch(jewelCount)
		{
		case 3:
			equipSpawner = CM3GameProgressManager.Instance.Combo3Statistic.GetRandomEquipmentSpawn();
			break;
		case 4:
			equipSpawner = CM3GameProgressManager.Instance.Combo4Statistic.GetRandomEquipmentSpawn();
			break;
		default:
			equipSpawner = CM3GameProgressManager.Instance.Combo5Statistic.GetRandomEquipmentSpawn();
			equipSpawner.GetComponent<CM3EquipmentSpawn>().numberJewelsConnected = jewelCount;
			break;
		}
		
		if(horizontal)
		{
			equipSpawner.transform.position = jewelMapPosition[start+1, lineRow].transform.position;
		}
		else
		{
			equipSpawner.transform.position = jewelMapPosition[lineRow, start+1].transform.position;
		}
		
		equipSpawner.GetComponent<CM3EquipmentSpawn>().Reset();
		GameObject star = CM3StarAnimation.pool.ActiveObject();
		star.transform.position = equipSpawner.transform.position;
		
		star.SetActive(true);
		star.GetComponent<CM3StarAnimation>().Reset();
		
		// The sound suffix is the cascade number capped at 5, with no suffix for the first:
		// cascade 1 plays the base name and cascade 7 adds "5".
		CAudioManager.Instance.Play("sfx_m3_jeweled_dissolve"
		                            + (numberCascades > 1 ? (numberCascades > 5 ? 5 : numberCascades).ToString() : ""));
	}
	
	private void FadeFrontOfBackgroundTilesOut()
	{
		for(int i = 0; i < boardSize; i++)
			for(int j = 0; j < boardSize; j++)
				backgroundTiles[i,j].fadeOutFront = true;
	}
	
	private bool IsBackgroundFullyActivating()
	{
		for(int i = 0; i < boardSize; i++)
			for(int j = 0; j < boardSize; j++)
			if(!backgroundTiles[i,j].IsFadedInOrFadingIn())
				return false;
		return true;
	}
	
	private bool IsBackgroundFullyActivated()
	{
		for(int i = 0; i < boardSize; i++)
			for(int j = 0; j < boardSize; j++)
			if(!backgroundTiles[i,j].IsFadedIn())
				return false;
		return true;
	}

	/// <summary>
	/// Scores and marks every run in both directions before removing anything, so a jewel in a
	/// horizontal and a vertical run is scored in both but removed once; jewels named "Rock" never
	/// join a run.
	/// </summary>
	private int RemoveTriplets() {
		int countTriplets = CountMatch3();

		if (countTriplets == 0)
			return 0;

		markedForRemoval = new bool[boardSize, boardSize];

		int longestRun = 0;

		//// horizontal
		for(int i = 0; i < boardSize; i++)
		{
			int inLine		= 1;
			int starting	= 0;
			int ending		= -1;
			
			for (int j = 1; j < boardSize; j++)
			{
				if(IsJewelAt(j,i) && IsJewelAt(j-1,i)
				   && jewelMapPosition[j,i].name == jewelMapPosition[j-1,i].name 
				   && jewelMapPosition[j,i].name != "Rock")
				{
					inLine++;
					ending = j;
				}
				else
				{
					// A run is closed when the chain breaks; starting is moved to the jewel that
					// broke it, e.g. in row B A A A, the run starts at column 1.
					if (inLine >= 3)
					{
						ScoreMatch3(inLine, starting, ending, i, true);
						for(int k = starting; k <= ending; k++)
						{
							markedForRemoval[k,i] = true;
							backgroundTiles[k,i].FadeIn();
						}
						longestRun = (longestRun > inLine) ? longestRun : inLine;
						 
					}
					inLine = 1;
					starting = j;
					ending = 0;
				}
				
				// A run that reaches the last column never meets a break, so it is closed here; in
				// B A A A it is scored from column 1 to 3 and placed at column 2.
				if(inLine >= 3 && ending == boardSize - 1)
				{
					ScoreMatch3(inLine, starting, ending, i, true);
					for(int k = starting; k <= ending; k++)
					{
						markedForRemoval[k,i] = true;
						backgroundTiles[k,i].FadeIn();
					}
					longestRun = (longestRun > inLine) ? longestRun : inLine;
				}
			}
		}
		//// vertical
		for(int i = 0; i < boardSize; i++)
		{
			int inLine = 1;
			int starting = 0;
			int ending = -1;
			
			for (int j = 1; j < boardSize; j++)
			{
				if(IsJewelAt(i,j) && IsJewelAt(i,j-1) 
				   && jewelMapPosition[i,j].name == jewelMapPosition[i,j-1].name
				   && jewelMapPosition[i,j].name != "Rock")
				{
					inLine++;
					ending = j;
				}
				else 
				{
					if (inLine >= 3)
					{
						ScoreMatch3(inLine, starting, ending, i, false);
						for(int k = starting; k <= ending; k++)
						{
							markedForRemoval[i,k] = true;
							backgroundTiles[i,k].FadeIn();
						}
						longestRun = (longestRun > inLine) ? longestRun : inLine;
					}
					inLine = 1;
					starting = j;
					ending = 0;
				}
				if(inLine >= 3 && ending == boardSize - 1)
				{
					ScoreMatch3(inLine, starting, ending, i, false);
					for(int k = starting; k <= ending; k++)
					{
						markedForRemoval[i,k] = true;
						backgroundTiles[i,k].FadeIn();
					}
					longestRun = (longestRun > inLine) ? longestRun : inLine;
				}
			}
		}
		
		for(int i = 0; i < boardSize; i++)
		{
			for(int j = 0; j < boardSize; j++)
			{
				if(markedForRemoval[j,i])
				{
					RemoveJewelAt(j,i);
				}
			}
		}
		
		// Removal starts the drop delay and blocks swaps until CheckForCascades finds a stable
		// board.
		needToDropJewels= true;
		currentDelayDrop = CM3Globals.delayDrop;
		
		canSwap = false;
		
		CM3AudioHandler.Instance.Play(CM3MatchLevel.GetLevel(longestRun));

		return countTriplets;
	}
	
	/// <summary>
	/// Swaps each jewel with its right and lower neighbour in the map only, counts matches, records
	/// both jewels of each productive pair as hints, and swaps them back; it returns the sum of
	/// CountMatch3 results, so zero means no move exists.
	/// </summary>
	public int HowManyMovesLeft() {
		int possibilities = 0;
		hintJewels.Clear();
		hintTimer = 0;
		
		for (int y = 0; y < boardSize; y++) {
			for (int x = 0; x < boardSize; x++) {
				if (IsJewelAt(x, y)) {
					if (IsJewelAt(x + 1, y)) {
						// check right swap
						GameObject temp						= jewelMapPosition[x, y];
						jewelMapPosition[x, y]				= jewelMapPosition[x + 1, y];
						jewelMapPosition[x + 1, y]			= temp;
						int temppossibilities				= CountMatch3();
						if (temppossibilities > 0)
						{
							hintJewels.Add(jewelMapPosition[x,y]);
							hintJewels.Add(jewelMapPosition[x+1,y]);
						}
						possibilities						+= temppossibilities;
						jewelMapPosition[x + 1, y]			= jewelMapPosition[x, y];
						jewelMapPosition[x, y]				= temp;
					}
					
					if (IsJewelAt(x, y + 1)) {
						// check down swap
						GameObject temp = jewelMapPosition[x, y];
						jewelMapPosition[x, y] = jewelMapPosition[x, y + 1];
						jewelMapPosition[x, y + 1]			= temp;
						int temppossibilities				= CountMatch3();
						if (temppossibilities > 0)
						{
							hintJewels.Add(jewelMapPosition[x,y]);
							hintJewels.Add(jewelMapPosition[x,y+1]);
						}
						possibilities						+= temppossibilities;
						jewelMapPosition[x, y + 1]			= jewelMapPosition[x, y];
						jewelMapPosition[x, y]				= temp;
					}
				}
			}
		}

		return possibilities;
	}
}
