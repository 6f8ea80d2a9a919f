using UnityEngine;
using System.Collections;
public class CameraController : MonoBehaviour {

	Player player;
	public static CameraController instance;

	public float camHeight; //The controllers camera height
	[HideInInspector]
	public bool clampSpeed = true;
	
	private float currentY;
	public float extraZoom = 1f; //Increases the orthographic size of the camera
	private float cameraYPosition;
	[HideInInspector]
	public float currentX;
	private float defaultCamOrthoSize;
	[HideInInspector]
	public float defaultZoomFactor;
	
	[HideInInspector]
	public float realZoom;

	[Header("Camera bounds")]
	public bool hasBounds = false; //This camera has bounds
	public float zoomFactor = 1f;

	public bool camEnabled = true;
	public bool camMovementEnabled = true;
	public bool followY = false;
	public bool followX = false;
	public bool debugEnabled = false; //Direct follow on the player, ignores bounds
	public bool forceAspectRatio = false; //Forces the screen aspect ratio to be in widescren at all times
	public bool turningAround = false; //Used for calculating camera panning
	public bool lockedToPosition = false; //Used for cutscenes

	[HideInInspector] public bool followPlayer = true;
	private bool followYOnly = false;

	[HideInInspector]
	public bool zooming = false;
	[HideInInspector]
	public Camera cam;
	public Vector2 topLeft; //Top left corner of the camera bounds
	public Vector2 bottomRight; //Bottom right corner of the camera bounds
	private float resolutionSpeed;
	private float xTurn = 0f; //Used to reset the offset for camera facing

	public float xOffset; //For how far the camera pans on the x axis (Simulates lookahead)
	public float xOffsetGoal;
	private float xForcedPositon;

	private float aspectRatioZoom = 1f;

	//Screen extent on the X and Y axis from the center of the camera
	[HideInInspector]
	public float horizontalExtent;
	[HideInInspector]
	public float verticalExtent;

	private LayerMask boundMask; //Layer of the camera bounds

	[HideInInspector]
	public Vector3 lastCamPos;

	private Vector3 lockedPosition;

	CameraShake camShake;

	struct RaycastInfo {
		public bool above, below; //Hitting the top or bottom bounds
		public bool left, right; // Same as above, just for X axis

		public bool turningLeft, turningRight;
		public bool outsideHorizontalBounds, outsideVerticalBounds;

		public void Reset() {
			above = below = false;
			left = right = false;
			outsideHorizontalBounds = outsideHorizontalBounds = false;
			turningLeft = turningRight = false;
		}
	}

	private RaycastInfo raycastInfo;

	private float fScreenWidth, fScreenHeight;
	private float screenWidth, screenHeight;

	void Awake() {
		instance = this;
	}

	void Start () {
		screenWidth = 0f;
		screenHeight = 0f;
		fScreenWidth = 0f;
		fScreenHeight = 0f;
		cam = GetComponent<Camera>();
		if(CheckpointManager.instance && CheckpointManager.instance.camZoom > 0f) {
			extraZoom = CheckpointManager.instance.camZoom;
		}
		realZoom = extraZoom;
		defaultZoomFactor = zoomFactor;
		GetScreenHeightAndWidth();
		
		defaultCamOrthoSize = GetDefaultOrthoSize();
		SetDefaultZoom(OptionsMain.currentZoomAmount, false);
		SetCameraSize();
		CalculateScreenExtent();
		raycastInfo.Reset();
		boundMask = LayerMask.GetMask("CameraBounds");
		player = Player.instance;
		camShake = GetComponent<CameraShake>();
		if(!camEnabled)return;

		//Set the UI canvases to display on the camera
		LevelUIMain.instance.transform.GetChild(0).GetComponent<Canvas>().worldCamera = cam;
		LevelUIMain.instance.transform.GetChild(1).GetComponent<Canvas>().worldCamera = cam;
		LevelUIMain.instance.transform.GetChild(2).GetComponent<Canvas>().worldCamera = cam;

		if(forceAspectRatio) {
			SetForcedAspectRatio();
		}

		ResetCameraToPlayerPosition();
		StartCoroutine(SetPositionOnRespawn());
	}

	IEnumerator SetPositionOnRespawn() {
		//Needed, since ForceRefreshRespawn sits outside the level scene, making some things possibly unavaliable
		for(int i = 0; i < 2; i++)yield return null;
		ResetCameraToPlayerPosition();
	}

	(RaycastHit2D,RaycastHit2D,RaycastHit2D) HorizontalRays(Vector2 origin,float extraLen, int dir) {
		Vector2 castDir = Vector2.right * dir;
		RaycastHit2D raycastMiddle = Physics2D.Raycast(origin,castDir,horizontalExtent + extraLen,boundMask);
		RaycastHit2D raycastUp = Physics2D.Raycast(origin + Vector2.up * 1.1f,castDir,horizontalExtent + extraLen,boundMask);
		RaycastHit2D raycastDown = Physics2D.Raycast(origin - Vector2.up * 1.1f,castDir,horizontalExtent + extraLen,boundMask);
		return (raycastMiddle,raycastUp,raycastDown);
	}

	void HorizontalCheck() {
		float len = Mathf.Abs(xOffset);
		Vector2 cameraPosition = player.rb.position;
		//Creating this so the camera doesn't snap too hard on bounds. This should recenter the camera when the player isn't below or above the bounds
		if(cameraPosition.y > transform.position.y + verticalExtent || cameraPosition.y < transform.position.y - verticalExtent) {
			cameraPosition.y = transform.position.y;
		}

		//Handling X movement left
		(RaycastHit2D raycastLeftMiddle,RaycastHit2D raycastLeftUp,RaycastHit2D raycastLeftDown) = HorizontalRays(cameraPosition,len,-1);

		(RaycastHit2D raycastRightMiddle,RaycastHit2D raycastRightUp,RaycastHit2D raycastRightDown) = HorizontalRays(cameraPosition,len,1);
		//If the camera touches a bound on one side, but doesn't on the other, extend the raycast check
		if(raycastRightMiddle && !raycastLeftMiddle) {
			(raycastLeftMiddle,raycastLeftUp,raycastLeftDown) = HorizontalRays(cameraPosition,Mathf.Abs(cameraPosition.x - transform.position.x),-1);
		}else if(!raycastRightMiddle && raycastLeftMiddle) {
			(raycastRightMiddle,raycastRightUp,raycastRightDown) = HorizontalRays(cameraPosition,Mathf.Abs(cameraPosition.x - transform.position.x),1);
		}

		raycastInfo.left = raycastLeftMiddle && (raycastLeftUp || raycastLeftDown);
		raycastInfo.right = raycastRightMiddle && (raycastRightUp || raycastRightDown);

		//If it isn't colliding on either side, offset the camera by the player direction offsets
		if(!raycastInfo.left && !raycastInfo.right && !raycastInfo.turningLeft && !raycastInfo.turningRight) {
			currentX = cameraPosition.x + xOffset;
		}

		if(raycastInfo.left && raycastInfo.right) {
			currentX = raycastRightMiddle.point.x - (raycastRightMiddle.point.x - raycastLeftMiddle.point.x) * 0.5f;
		}else if(raycastInfo.left && !raycastInfo.right) {
			float rightLen = horizontalExtent - raycastLeftMiddle.distance;
			currentX = cameraPosition.x + rightLen;
		}else if(raycastInfo.right && !raycastInfo.left) {
			float leftLen = horizontalExtent - raycastRightMiddle.distance;
			currentX = cameraPosition.x - leftLen;
		}
	}

	void VerticalCheck(bool playerBelowCamera, bool setY) {
		Vector2 cameraPosition = new Vector2(player.rb.position.x,currentY);
		bool playerAbove = player.rb.position.y + camHeight > transform.position.y + verticalExtent;

		//The player is on the ground for the first time, start following them on the Y axis
		if((player.controller.collisions.below || setY || playerBelowCamera) && !playerAbove) {
			cameraPosition.y = !player.antiGravity ? player.rb.position.y + camHeight : player.rb.position.y - camHeight;
		}
		RaycastHit2D raycastUp = Physics2D.Raycast(cameraPosition,Vector2.up,verticalExtent,boundMask);
		RaycastHit2D raycastDown = Physics2D.Raycast(cameraPosition,Vector2.down,verticalExtent,boundMask);

		if(raycastUp && !raycastDown) {
			raycastDown = Physics2D.Raycast(cameraPosition,Vector2.down,verticalExtent + Mathf.Abs(cameraPosition.y - transform.position.y),boundMask);
		}else if(!raycastUp && raycastDown) {
			raycastUp = Physics2D.Raycast(cameraPosition,Vector2.up,verticalExtent + Mathf.Abs(cameraPosition.y - transform.position.y),boundMask);
		}

		//If not colliding on either side, offset by nothing
		if(!raycastUp && !raycastDown) {
			currentY = cameraPosition.y;
		}

		//Top and bottom hit
		if(raycastUp && raycastDown) {
			currentY = raycastUp.point.y - (raycastUp.point.y - raycastDown.point.y) * 0.5f;
		}
		//Bottom hit
		else if(raycastDown) {
			float upLen = verticalExtent - raycastDown.distance;
			currentY = cameraPosition.y + upLen;
		}
		//Top hit
		else if(raycastUp) {
			float downLen = verticalExtent - raycastUp.distance;
			currentY = cameraPosition.y - downLen;
		}
		raycastInfo.above = raycastUp;
		raycastInfo.below = raycastDown;
	}

	void CheckForBounds(bool setY = false) {
		if(!hasBounds)return;
		raycastInfo.outsideHorizontalBounds = player.rb.position.x > transform.position.x + horizontalExtent || player.rb.position.x < transform.position.x - horizontalExtent;
		raycastInfo.outsideVerticalBounds = player.rb.position.y > transform.position.y + verticalExtent || player.rb.position.y < transform.position.y - verticalExtent;

		if(!raycastInfo.outsideHorizontalBounds) {
			HorizontalCheck();
		}

		bool playerBelowCamera = !player.antiGravity ? player.rb.position.y < transform.position.y - camHeight : player.rb.position.y > transform.position.y + camHeight;

		if(!raycastInfo.outsideVerticalBounds) {
			VerticalCheck(playerBelowCamera,setY || followY);
		}

		if(playerBelowCamera || followY) {
			cameraYPosition = currentY;
		}

		//If the player is on the ground and on the followY mode, stop following and focus on the calculated offsets
		if(followY && player.controller.collisions.below) {
			followY = false;
		}
	}

	float GetDefaultOrthoSize() {
		return 13.6f / fScreenWidth * fScreenHeight;
	}

	void GetScreenHeightAndWidth() {
		if(screenWidth != Screen.width || screenHeight != Screen.height) {
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			fScreenWidth = screenWidth;
			fScreenHeight = screenHeight;
			defaultCamOrthoSize = GetDefaultOrthoSize();
			SetCameraSize();
		}
	}

	void SetCameraSize() {
		GetScreenHeightAndWidth();
		aspectRatioZoom = 1f;
		if(fScreenWidth / fScreenHeight > 1.8f) {
			aspectRatioZoom = 1.33f;
		}
		cam.orthographicSize = defaultCamOrthoSize * (defaultZoomFactor * extraZoom * aspectRatioZoom);
	}

	void CalculateScreenExtent() {
		horizontalExtent = cam.orthographicSize * (fScreenWidth / fScreenHeight);		
		verticalExtent = cam.orthographicSize;
	}

	IEnumerator _OnResolutionUpdated() {
		yield return null;
		GetScreenHeightAndWidth();
		CalculateScreenExtent();
		ResetCameraToPlayerPosition();
		defaultCamOrthoSize = GetDefaultOrthoSize();
	}

	public void FollowYOnly(bool _followYOnly = true, float xPosition = 0f) {
		followYOnly = _followYOnly;
		xForcedPositon = xPosition;
	}

	public void OnResolutionUpdated() {
		StartCoroutine(_OnResolutionUpdated());
	}

	void SetForcedAspectRatio() {
        float targetAspect = 16.0f / 9.0f;
 
        // determine the game window's current aspect ratio
        float windowaspect = (float)Screen.width / Screen.height;
 
        // current viewport height should be scaled by this amount
        float scaleheight = windowaspect / targetAspect;
 
        // if scaled height is less than current height, add letterbox
        if (scaleheight < 1.0f)
        {  
            Rect rect = cam.rect;
 
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
 
            cam.rect = rect;
        }
        else // add pillarbox
        {
            float scalewidth = 1.0f / scaleheight;
 
            Rect rect = cam.rect;
 
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
 
            cam.rect = rect;
        }
    }

	void CalculateHorizontalOffset() {
		if(xOffset == 0f) {
			xOffset = player.faceDirection;
			xOffsetGoal = xOffset;
		}
		//Handles directional turnaround
		if(xOffsetGoal < 0f && player.faceDirection > 0f) {
			if(!raycastInfo.turningRight) {
				raycastInfo.turningRight = true;
				raycastInfo.turningLeft = false;
				xTurn = player.rb.position.x;
			}
		}else if(xOffsetGoal > 0f && player.faceDirection < 0f) {
			if(!raycastInfo.turningLeft) {
				raycastInfo.turningRight = false;
				raycastInfo.turningLeft = true;
				xTurn = player.rb.position.x;
			}
		}
		if(raycastInfo.turningLeft || raycastInfo.turningRight)
		if(Mathf.Abs(player.rb.position.x - xTurn) > 2) {
			//Add leftover offset into the xOffset goal
			xOffset = transform.position.x - player.rb.position.x;
			xOffsetGoal = player.faceDirection;
			raycastInfo.turningRight = false;
			raycastInfo.turningLeft = false;
		}
		xOffset = Mathf.MoveTowards(xOffset,xOffsetGoal,Mathf.Abs(player.velocity.x) * Time.deltaTime);
	}

	//Used in cutscenes
	public void LockToPosition(Vector2? lockPosition = null) {
		lockedToPosition = true;
		if(lockPosition != null) {
			//Locked to a specific position
			lockedPosition = new Vector3(lockPosition.Value.x,lockPosition.Value.y,transform.position.z);
		}else {
			//Locked to current camera position
			lockedPosition = transform.position;
		}
		currentX = lockedPosition.x;
		currentY = lockedPosition.y;
		cameraYPosition = lockedPosition.y;
		lastCamPos = lockedPosition;
	}

	public void UnlockFromPosition() {
		lockedToPosition = false;
	}

	void Update () {
		CalculateScreenExtent();
		
		if(!camEnabled)return;
		SetCameraSize();
		if(!camMovementEnabled || !player)return;

		if(followX || player.controller.collisions.standingOnMovingPlatform) {
			//Center camera
			xOffsetGoal = 0f;
			currentX = player.rb.position.x;
		}

		if(!lockedToPosition) {
			CalculateHorizontalOffset();
			CheckForBounds();
		}else {
			currentX = lockedPosition.x;
			currentY = lockedPosition.y;
		}

		float ironOysterSpeed = 1f;
		if(player.wallSliding && player.ironOyster && player.velocity.y > 0f) {
			ironOysterSpeed = Mathf.Clamp(Mathf.Abs(player.velocity.y / 4f),1f,player.maxJumpVelocity);
		}

		//Move on the Y axis
		cameraYPosition = Mathf.MoveTowards(cameraYPosition,currentY,Time.deltaTime*10f * ironOysterSpeed);
		//For cutscenes
		if(!followPlayer) {
			currentX = transform.position.x;
			cameraYPosition = transform.position.y;
		}

		if(followYOnly) {
			currentX = xForcedPositon;
		}

		if(debugEnabled) {
			//Move directly to the player, ignore bounds
			currentX = player.rb.position.x;
			currentY = player.rb.position.y + camHeight;
			transform.position = new Vector3(player.rb.position.x,currentY,transform.position.z);
			lastCamPos = transform.position;
			return;
		}

			Vector3 nextPosition = new Vector3(currentX,cameraYPosition,transform.position.z);
			if(clampSpeed) {
				transform.position = Vector3.SmoothDamp(lastCamPos,nextPosition,ref currentVelocity,0.1f,25f);
			}else {
				transform.position = Vector3.SmoothDamp(lastCamPos,nextPosition,ref currentVelocity,0.1f);
			}

		lastCamPos = transform.position;
	}

	public void ResetCameraToPlayerPosition(bool lockToPosition = false, bool setPosition = true) {
		raycastInfo.Reset();
		xOffset = 0f;
		xOffsetGoal = 0f;

		CalculateHorizontalOffset();
		currentX = player.rb.position.x;
		currentY = player.rb.position.y + camHeight;
		if(setPosition)
			transform.position = new Vector3(currentX,currentY,transform.position.z);
		if(!lockToPosition) {
			CheckForBounds();
			if(setPosition)
				transform.position = new Vector3(currentX,currentY,transform.position.z);
		}
		lastCamPos = transform.position;

		cameraYPosition = currentY;
	}
	
	public void SetY(bool setPosition = false) {
		if(!lockedToPosition) {
			CheckForBounds(true);
		}
	}
	public void ShakeCamera(float shakeAmount = 0.3f, float shakeDuration = 0.25f) {
		camShake.shakeAmount = shakeAmount;
		camShake.shakeDuration = shakeDuration;
		camShake.Enable();
	}

	public void RippleEffect() {
	}

	private float smoothSine(float x) {
        return ((Mathf.Sin(x) + 1f) / 2f); //Puts the sine wave on a 0 - 1 range
    }

	Coroutine zoomCoroutine;
	IEnumerator DoZoom(float amount=1f, float time=1f) {
		yield return new WaitUntil(() => { return !zooming; } );
		zooming = true;
		float startZoom = extraZoom;
		float endZoom = amount;
		float startTime = Time.time;
		while(Time.time - startTime < time && zooming) {
			float currTime = (Time.time - startTime) / time;
			float power = smoothSine(currTime * Mathf.PI - Mathf.PI / 2.0f);
            extraZoom = Mathf.Lerp(startZoom,endZoom,power);
			yield return null;
		}
		extraZoom = endZoom;
		zooming = false;
	}

	Vector3 currentVelocity;

	public void Zoom(float amount=1f, float time=1f) {
		realZoom = amount;
		if(amount != extraZoom) {
			if(zoomCoroutine != null) {
				StopCoroutine(zoomCoroutine);
				zooming = false;
			}
			zoomCoroutine = StartCoroutine(DoZoom(amount,time));
		}
	}

	public void SetZoom(float zoomAmount) {
		realZoom = zoomAmount;
		camEnabled = true;
		extraZoom = zoomAmount;
		Update();
		CalculateScreenExtent();
	}

	public void SetDefaultZoom(float extra, bool update = true) {
		if(!zooming) {
			defaultZoomFactor = 1f * extra;
			if(update) {
				raycastInfo.Reset();
				Update();
				ResetCameraToPlayerPosition();
			}
		}
	}
}
