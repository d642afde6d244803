using UnityEngine;


/// <summary>
/// Pooled gem that slides toward a target cell, fades out after a match, and can pulse its alpha as
/// a hint.
/// </summary>
public class CM3Jewel : MonoBehaviour {
		
	/// <summary>
	/// Shared stateless updater so a pool can drive every active gem through OnUpdate.
	/// </summary>
	public static readonly UpdateAction<GameObject> UPDATE = new CM3Jewel.JewelUpdate();
	
	//needed for move
	private Vector2 position;		
	private bool moving;				
	private bool reportedMove;
	private Vector2 targetPosition;		
	private Vector2 startPosition;

	
	public bool dead;					
	private int speed;
	
	//needed for correct fading
	private bool alpha;
	private float pingP;
	private SpriteRenderer sprite;	
		
	public int jewelNumber;						
	
	private bool disappears;
	private float currentDisappearTime;
	
	public bool Alpha {
		get { return alpha; }
		set {
			alpha = value;
			// Switching the pulse off restores full opacity, so a gem never stays half
			// transparent.
			if (!alpha) {
				sprite.color = Color.white;
			}
		}
	}
	
	void Awake () {
		reportedMove	= false;
		dead			= false;
		
		speed			= 8;
		
		position = new Vector2 (transform.localPosition.x,transform.localPosition.y);
		
		sprite = GetComponentInChildren<SpriteRenderer>();
	}
	
	public void OnUpdate() {
		//Jewel disappears
		if (disappears) {
			// Uses CUtils.DeltaTime while movement below uses Time.deltaTime; keep them consistent
			// if either is changed.
			currentDisappearTime -= CUtils.DeltaTime;
			
			//Size
			float k = currentDisappearTime / CM3Globals.jewelDisappearTime;
			// k runs from 1 down to 0, so a gem halfway through the disappear time is drawn at
			// half its default scale.
			transform.localScale = defaultScale * k;
			
			//Transparency
			if (currentDisappearTime < CM3Globals.jewelDisappearTime / 2) {
				sprite.color = new Color(sprite.color.r, 
										 sprite.color.g, 
										 sprite.color.b, 
										 currentDisappearTime / (CM3Globals.jewelDisappearTime / 2));
			}
			
			//Disappear completed
			if (currentDisappearTime < 0) {
				gameObject.SetActive(false);
			}
			
			// A disappearing gem neither moves nor pulses.
			return;								//no reason to check the rest as we are currently fading through the board
		} else {
			//if jewel was marked for alpha fading
			if (alpha) {
				// PingPong makes the alpha swing between 0 and 1.2; anything above 1 is drawn as
				// fully opaque.
				pingP = Mathf.PingPong (Time.time,1.2f);
				sprite.color = new Color (1,1,1,pingP);
			}
		}
		
		if (moving && !dead) {			
			Vector3 target = new Vector3 (targetPosition.x, targetPosition.y, transform.localPosition.z);
			transform.localPosition = new Vector3(
									Mathf.MoveTowards (transform.localPosition.x,targetPosition.x,speed*Time.deltaTime),
									Mathf.MoveTowards (transform.localPosition.y, targetPosition.y,speed*Time.deltaTime),
									transform.localPosition.z);
			// The equality is approximate: a step can end a hair short (0.99999994), which the int
			// casts below would read as the cell before, so the jewel is set onto its target first.
			if (transform.localPosition == target) {					//if arrived at target, check is executed
				transform.localPosition = target;
				//set self to play field
				if (CM3GameController.Instance.JewelBoard[(int) transform.localPosition.x, (int) transform.localPosition.y] != gameObject) {
					Move(CM3Globals.direction_up,1);
					return;
				}
				//clean up
				reportedMove = false;
				// Guarded so the shared moving counter never drops below zero.
				if (CM3GameController.Instance.CurrentlyMovingJewels > 0) {
					CM3GameController.Instance.CurrentlyMovingJewels--;
				}
				moving = false;		
			} //arrived at target
		}	//moving and !dead			
	}	//void update
	
		
				
	/// <summary>
	/// Direction 0 is ignored. Slots counts board cells, one unit each. A new Move before arrival
	/// retargets the gem without counting it a second time.
	/// </summary>
	public void Move(int direction, int Slots) {
		if (direction != 0) {
			startPosition = new Vector2 (transform.localPosition.x,transform.localPosition.y);
			if (direction == CM3Globals.direction_right) {
				targetPosition = new Vector2 (transform.localPosition.x + Slots, transform.localPosition.y);
			}
			if (direction == CM3Globals.direction_left) {
				targetPosition = new Vector2 (transform.localPosition.x - Slots, transform.localPosition.y);
			}
			if (direction == CM3Globals.direction_up) {		
				targetPosition = new Vector2 (transform.localPosition.x,transform.localPosition.y + Slots);
			}
			if (direction == CM3Globals.direction_down) {			//allow vertical movements downwards
				targetPosition = new Vector2(transform.localPosition.x,transform.localPosition.y - Slots);
			}
			transform.localPosition = new Vector3(startPosition.x,startPosition.y,transform.localPosition.z);
			moving = true;				
			
			//count move operations
			if (!reportedMove) {
				CM3GameController.Instance.CurrentlyMovingJewels++;
				reportedMove = true;
			}			
		}							
	}								
		
	public void Move (int dir) {			
		Move(dir,1);
	}								
	
	
	/// <summary>
	/// Marks the gem dead, which stops movement, and starts the shrink and fade. The object is
	/// deactivated once the time runs out.
	/// </summary>
	public void Die() {
		dead = true;					
		
		//Disappear
		disappears = true;
		currentDisappearTime = CM3Globals.jewelDisappearTime;
	}
	
	
	
	/// <summary>
	/// Prepares a pooled gem for reuse. Its transform must already be placed, because the current
	/// position becomes the target.
	/// </summary>
	public void Reset() { 
		dead = false;
		gameObject.SetActive(true);
		
		//Disappears
		disappears = false;
		transform.localScale = defaultScale;
		sprite.color = Color.white;
		
		position = new Vector2 (transform.localPosition.x,transform.localPosition.y);
		
		targetPosition = position;									
	}
	
	/// <summary>
	/// defaultScale is static, so whichever gem calls this last sets the scale for every gem.
	/// </summary>
	public void InitDefaultScale() {
		defaultScale = transform.localScale;
	}
	
	
	
	private static Vector3 defaultScale;
	
	private class JewelUpdate : UpdateAction<GameObject> {
		
		public override void Update(GameObject obj) { 
			obj.GetComponent<CM3Jewel>().OnUpdate();
		}
	}
}
