/*
 * Runs one sliceable obstacle piece from setup to removal. Init builds the ObstacleShape from the
 * given points, records mesh bounds, adds a collider and then passes movement setup to the
 * MoveableObject base. Each logic update moves the piece along its path in small steps, holding it
 * back where a free star would be trapped, or moves and rotates it freely; in both cases it then
 * advances the timed fire cycle. Kicking, slicing and thunderbolt removal all run Detach or
 * StopActions, which stop movement, cancel the appear animation and switch fire cycling off.
 * Colour, glow and fire amount are tweened properties written into the shape's material, and glow
 * takes over the material colour while blinking.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using AllIn1SpriteShader;
using Ixtefen;
using miraTo;

/// <summary>
///  Base Obstacle class.
/// A Obstacle can be move & rotate on a path or freely. During movement if path or obstacle go the boundary borders obstacle wait.
/// And We can slice it.
/// </summary>
public class BaseObstacle : MoveableObject {

    /// <summary>
    /// Collide iteration for path obstacle.
    /// </summary>
    protected const int COLLIDE_ITERATION = 5;

    /// <summary>
    /// Kick sets Kicked and returns early on any later call, so the physics push is applied only
    /// once.
    /// </summary>
    public enum ObstacleStatus
    {
        Normal,
        Kicked,
    }

    /// <summary>
    /// Radius of the small circle that GetBoundaryShapeIntersectionVector tests against the
    /// boundary edges; collideRadius exposes it.
    /// </summary>
    private const float _collideRadius = 0.1f;
    

    /// <summary>
    /// Colour that SetGlow blends toward. At glow 1 the material shows this colour, and at 0.5,
    /// where a blink starts, it is halfway between _color and this colour.
    /// </summary>
    private Color glowColor = new Color(0.52f, 0.945f, 0.094f);


    protected ObstacleStatus _status;
    public ObstacleStatus status{
        get { return _status; }
    }


    protected ObstacleShape _shape;
    public ObstacleShape shape{
        get { return _shape; }
    }

    public float shapeAreaPercentage {
        get { return _shape.areaPercentage; }
    }

    public float collideRadius{
        get { return _collideRadius; }
    }
  
    /// <summary>
    /// Logical tint of the shape. SetColor always stores it, but it reaches the material only while
    /// not blinking; SetGlow uses it as the start of its blend.
    /// </summary>
    private Color _color = Color.white;
    private Color defaultColor  = Color.white;
    private Color fireColor  = new Color(0.9333f, 0.835f, 0.274f);
    /// <summary>
    /// Cached from meshRenderer.material in Init, which in Unity is this renderer's own material
    /// instance, so colour changes affect only this obstacle.
    /// </summary>
    private Material shapeMaterial;

    private bool isBlinking;
    private float _glow;

    /// <summary>
    /// Non-null only while the appear tweens run. It blocks a second ShowWithElectricityAnim and
    /// tells StopActions whether there is anything to kill.
    /// </summary>
    private Tweener [] createTweeners;

    /// <summary>
    /// Pending change of _isBurning after a fire transition has started: WillOn sets burning after
    /// 0.75 s, WillOff clears it after 0.5 s.
    /// </summary>
    private enum FireModeChangeStatus{
      None,
      WillOn,
      WillOff,
    }

    private FireModeChangeStatus fireModeChangeStatus;
    private float fireStatusChangeTime;

    private bool _fireModeEnabled;
    /// <summary>
    /// Length of each burning or not-burning phase in seconds; zero or less turns the timed cycle
    /// off.
    /// </summary>
    private float _fireModeInterval;
    /// <summary>
    /// Seconds counted down before the phase timer starts to run.
    /// </summary>
    private float _fireModeDelay;
    private float _fireModeTime;
    private bool _isBurning;
    public bool isBurning{
        get{ return _isBurning;}
    }
    private bool _isDragonBreathActive;
    /// <summary>
    /// Burning state saved when dragon breath hit, restored when the break time runs out.
    /// </summary>
    private bool _isBurningWhenDragonBreathActived;
    private float _dragonBreathBreakTime;
    [NonSerialized]
    public float _fireAmount;
    public bool fireModeEnabled{
        get{ return _fireModeEnabled; }
    }
    [Header("Fire Settings")]
    public Material fireMaterial;
    private Material fireMaterialInstance;
    public GameObject fireAnimPrefab;
    private FireObstacleAnimation fireAnim;

    /// <summary>
    /// Stars on scene.
    /// </summary>
    private System.Collections.Generic.List<Star> stars;

    [Header("General Settings")]
    public bool obstacleForObject = true; //Obstacle is a target for object
    public bool obstacleForBlade = true; //Obstacle is a target for Blade

    /// <summary>
    /// The shape collider type.
    /// </summary>
    public ShapeColliderType shapeColliderType = ShapeColliderType.BoxCollider;
    /// <summary>
    /// Collider type added to the shape when Kick sends it flying.
    /// </summary>
    public ShapeColliderType removedShapeColliderType = ShapeColliderType.BoxCollider;


    /// <summary>
    /// Order matters: _shape must be initialised before UpdateSizes reads its mesh bounds and
    /// before AddCollider, and _isMoving is decided here from _rotationSpeed, which Obstacle.Init
    /// sets before calling in.
    /// </summary>
    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector3[] points, Vector2 position, float angle, MoveableRotateType rotationType, PathData pathData = null)
    {


		
        // The piece counts as moving when its path has at least one point, or when it rotates at a
        // positive speed. For example, DoNotRotate with no path gives a static obstacle, and
        // UpdateLogic then skips all movement.
        _isMoving = (pathData != null && pathData.points != null && pathData.points.Count > 0) || (rotationType != MoveableRotateType.DoNotRotate && _rotationSpeed > 0);
        
        _rotationAngle = angle;

        _shape = GetComponent<ObstacleShape>();
        _shape.Init(points, position, angle, this);

        // The shape takes the boundary's layer, so it shares that layer's physics and rendering
        // setup.
        _shape.shape.gameObject.layer = shape.gameObject.layer;

        // Index 0 of _parts is the shape object. Kick treats index 0 as the whole obstacle and
        // gives any later parts a randomised push.
        _parts = new GameObject[]{ _shape.shape.gameObject };

        shapeMaterial = _shape.meshRenderer.material;

		
		
        UpdateSizes();

            _shape.AddCollider(shapeColliderType);

        if(controller != null)
        {
            // Shares the controller's star list by reference; path movement checks it every
            // sub-step. It is set only when a controller is given.
            stars = controller.stars;
        }

        base.Init(controller, shape, parent, position, 0, _rotationAngle, rotationType, pathData);
    }


    protected override void UpdateLogic(float delta)
    {
        if(_isMoving){
            if(path != null){
                UpdateObstaclePathLogic(delta);    
            }else{
                UpdateFreeMovementRotation(delta);
            }
        }

        // Fire cycling advances even when the obstacle does not move.
        UpdateFireMode(delta);
    }


    /// <summary>
    /// Normals the move and rotate.
    /// </summary>
    /// <param name="delta">Delta.</param>
    protected override void UpdateFreeMovementRotation(float delta)
    {
        base.UpdateFreeMovementRotation(delta);
        // Recomputes the world shape points after the base class moves, because the star and
        // boundary tests read them.
        _shape.UpdateShapePointsByPositionAndAngle(_position, _rotationAngle);
    }


    /// <summary>
    /// Obstacles the path logic.
    /// Normally If the block or stars on the way it can not go and wait when block moved away;
    /// Stars can follows it.
    /// </summary>
    /// <param name="delta">Delta.</param>
    private void UpdateObstaclePathLogic(float delta)
    {
        bool isCollides = false;
        ShapePoint[] shapePoints = _shape.shapePoints;

        // Splits the frame into COLLIDE_ITERATION sub-steps so a star is not skipped over. For
        // example, delta 0.02 gives five steps of 0.004.
        float deltaPart = delta / COLLIDE_ITERATION;

        for (int i = 1; i <= COLLIDE_ITERATION; i++)
        {
            UpdatePositionByPath(deltaPart, false);

            foreach (Star star in stars)
            {
                // Stars that follow their own path are ignored; only free stars can block the
                // obstacle.
                if(!star.hasPath)
                {
                    Vector3 starPosition = star.position;
                    float radius = star.radius;

                    if (miraTo.Math.CircleCollidesSegments(shapePoints, starPosition, radius))
                    {
                        //Star pos should be check with previous location because of use update partly
                        Vector3 targetPossition;
                        Vector3 targetVelocity;
                        bool isOnPath;

                        // Predicts the star's next position over one sub-step. The obstacle reacts
                        // only if that target is on the path and still overlaps the edges.
                        star.GetFreeMovementPositionAndVelocity(deltaPart, true, out targetPossition, out targetVelocity, out isOnPath);

                        if(isOnPath){        
                            if(miraTo.Math.CircleCollidesSegments(shapePoints, targetPossition, radius))
                            {
                                bool isRemovesCollider = false;

                                // Snapshot of pose and path state, so every trial move below can
                                // be undone.
                                Vector3 oPosition = _position;
                                float oAngle = _rotationAngle;
                                float oTimeOnPath = timeOnPath;
                                float oPositionOnPath = positionOnPath;
                                Direction oDirectionOnPath = directionOnPath;

                                //change forward direction
                                directionOnPath = (directionOnPath == Direction.Forward ? Direction.Reverse : Direction.Forward);

                                //test the changed direction
                                for (int k = 0; k < 3; k++)
                                {
                                    // Trial moves in the reversed direction, up to three full
                                    // frames. The first one that clears the star's current
                                    // position is kept.
                                    UpdatePositionByPath(delta, true);

                                    bool collide = miraTo.Math.CircleCollidesSegments(shapePoints, starPosition, radius);
                                    if(!collide)
                                    {
                                        isRemovesCollider = true;
                                        break;
                                    }
                                }

                                //if the changed direction is closed try the original way
                                if(!isRemovesCollider){
                                    // Restores the snapshot before trying the original direction,
                                    // so that trial starts from the same pose.
                                    timeOnPath = oTimeOnPath;
                                    positionOnPath = oPositionOnPath;
                                    directionOnPath = oDirectionOnPath;
                                    UpdatePositionAndRotation(oPosition, oAngle);
                                    
                                    //test on the original direction
                                    for (int k = 0; k < 3; k++)
                                    {
                                        UpdatePositionByPath(delta, true);
                        
                                        bool collide = miraTo.Math.CircleCollidesSegments(shapePoints, starPosition, radius);
                                        if(!collide)
                                        {
                                            isRemovesCollider = true;
                                            break;
                                        }
                                    }
                                }

                                if(!isRemovesCollider){
                                    // Neither direction cleared the star, so the obstacle goes
                                    // back to the snapshot and waits in place this frame.
                                    UpdatePositionAndRotation(oPosition, oAngle);
                                    timeOnPath = oTimeOnPath;
                                    positionOnPath = oPositionOnPath;
                                    directionOnPath = oDirectionOnPath;                           
                                }

                                // After one star has been handled, the remaining stars are not
                                // checked and the remaining sub-steps are skipped.
                                isCollides = true;
                                break;
                            }
                        }
                    }
                }
            }

            if(isCollides){
                break;
            }
        }
    }


    /// <summary>
    ///  Update position and rotation of the shape
    /// </summary>
    /// <param name="newPosition">New position.</param>
    /// <param name="angle">Angle.</param>
    protected override void UpdatePositionAndRotation(Vector3 newPosition, float angle)
    {
        // Keeps the shape points in step with every pose change the base class makes, including
        // the restores in the path logic.
        base.UpdatePositionAndRotation(newPosition, angle);
        _shape.UpdateShapePointsByPositionAndAngle(newPosition, angle);
    }

    /// <summary>
    /// Gets the boundary shape intersection vector.
    /// </summary>
    /// <returns>The boundary shape intersection vector.</returns>
    /// <param name="position">Position.</param>
    /// <param name="angle">Angle.</param>
    protected override Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        Vector2 intersVector = Vector2.zero;
        float intersDistance = 0;
        // Returns the intersection vector between a circle of _collideRadius at the given position
        // and the boundary edges, or zero when nothing overlaps.
        if (miraTo.Math.CircleSegmentIntersectionVector(_boundaryShape.shapePoints, true, position, _collideRadius, ref intersDistance, ref intersVector))
        {
            return intersVector;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Walks the polygon as a closed loop: the (i+1)%len wrap joins the last point to the first. It
    /// returns the first edge hit, or false with IntersectionPoint.zero, which is also the result
    /// for an empty array.
    /// </summary>
    private bool GetShapeIntersection(ShapePoint[] points, out IntersectionPoint intersection)
    {
        ShapePoint p1, p2;
        int len = points.Length;
        for(int i = 0; i < len; i++)
        {
            p1 = points[i];
            p2 = points[(i+1)%len];

            if(_shape.GetSegmentIntersectionPoint(new Vector2(p1.x, p1.y), new Vector2(p2.x, p2.y), out intersection))
            {
                return true;
            }
        }

        intersection = IntersectionPoint.zero;
        return false;
    }
    
    /// <summary>
    /// Obstacle have been hit by a blade(Wood and Iron Only)
    /// </summary>
    /// <param name="force">Force.</param>
    /// <param name="torque">Torque.</param>
    public virtual void Kick(Vector3 force, Vector3 torque)
    {
        if(_status == ObstacleStatus.Kicked)
        {
            return;
        }
        _status = ObstacleStatus.Kicked;
        // Detach comes first so movement and fire stop and the controller lets go of the obstacle
        // before physics takes over.
        Detach();

        shape.AddCollider(removedShapeColliderType);

        // Turns this component off, which stops its Update and, through OnDisable, unsubscribes it
        // from dragon breath.
        enabled = false;

        GameObject part = null;
        GameObject shapeObject = null;

        for(int i = 0; i < parts.Length; i++){
            part = parts[i];

            Vector3 forceToCalculate;
            Vector3 torqueToCalculate;

            // Index 0 moves the whole gameObject with the exact force. Later parts get force and
            // torque scaled by a random factor from 1 to 1.25, so the pieces spread apart.
            if(i > 0){
                shapeObject = part;
                forceToCalculate = force * UnityEngine.Random.Range(1, 1.25f);
                torqueToCalculate = torque * UnityEngine.Random.Range(1, 1.25f);
            }else{
                shapeObject = gameObject;
                forceToCalculate = force;
                torqueToCalculate = torque;
            }

            // Unparenting lets the rigidbody move the piece freely in world space.
            shapeObject.transform.parent = null;

            Rigidbody rBody = shapeObject.GetComponent<Rigidbody>();
            if (rBody == null)
            {
                rBody = shapeObject.AddComponent<Rigidbody>();
            }

            //Add force to model
            rBody.AddForce(forceToCalculate, ForceMode.Impulse);
            rBody.AddTorque(torqueToCalculate, ForceMode.Impulse);

            // Every launched piece gets a Remover pointing at the shape model.
            Remover remover = shapeObject.AddComponent<Remover>();
            remover.model = _shape.shape;
        }
    }

    /// <summary>
    /// Detach this instance from board.
    /// </summary>
    public virtual void Detach(){
        _isMoving = false;
        // StopActions cancels the appear animation and fire cycling before the controller detaches
        // the obstacle.
        StopActions();
        _gameController.DetachObject(this);
    }

    /// <summary>
    /// Shows with electricity animation.
    /// </summary>
    public void ShowWithElectricityAnim()
    {
        if(createTweeners != null){
            return;
        }

        ShowElectricityAnim();

        createTweeners = new Tweener[2];
		
		

        // HOTween.From plays from the given value back to the current one, so scale shrinks from
        // 1.35 and the material fades from cyan over 0.2 s. Only the colour tween reports
        // completion.
        createTweeners[0] = HOTween.From(transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.35f,1.35f,1.35f))
            .Ease(EaseType.EaseOutSine));
        createTweeners[1] = HOTween.From(_shape.meshRenderer.material, 0.2f, new TweenParms().Prop("color", new Color(0.149f, 0.972f, 1)).OnComplete(OnCreateAnimDidFinish));
    }

    /// <summary>
    /// Clears the guard so the animation can run again, then shakes through the controller.
    /// </summary>
    private void OnCreateAnimDidFinish(){
        createTweeners = null;

        _gameController.Shake( 0.1f, 0.15f);
    }

    private void StopCreateAnimation()
    {
        // Runs only from StopActions after a null check. It kills both tweens and snaps scale and
        // colour back to their resting values.
        foreach (Tweener item in createTweeners)
        {
            HOTween.Kill(item);
        }

        createTweeners = null;
        transform.localScale = Vector3.one;
        _shape.meshRenderer.material.color = Color.white;
    }

    /// <summary>
    /// Slice the specified point1 and point2.
    /// </summary>
    /// <param name="point1">Point1.</param>
    /// <param name="point2">Point2.</param>
    /// <param name="shapePoints">Shape points.</param>
    /// <param name="isRemovedShapePoints">If set to <c>true</c> is removed shape points.</param>
    /// <param name="removedObstacle">Removed obstacle.</param>
    public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
    {
        // A successful cut changes the mesh, so the sizes and collider are rebuilt, and any appear
        // animation or fire cycle is stopped.
        bool slice = _shape.Slice(point1, point2, shapePoints, isRemovedShapePoints, out removedObstacle);

        if(slice)
        {
            UpdateSizes();                  
            _shape.UpdateCollider();
            StopActions();
        }
       

        return slice;

    }

    public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, ShapePoint[] removedShapePoints, out GameObject removedShape)
    {
        // Plane-based overload with the same follow-up steps after a successful cut.
        bool slice = _shape.Slice(point1, point2, slicePlanes, removedShapePoints, out removedShape);

        if(slice)
        {
            UpdateSizes();                  
            _shape.UpdateCollider();
            StopActions();
        }


        return slice;
    }
    /// <summary>
    /// Updates the size parameters
    /// </summary>
    public override void UpdateSizes()
    {
        _size = _shape.meshFilter.mesh.bounds.size;
        _center = _shape.meshFilter.mesh.bounds.center;
        // Pivot is the bounds centre as a 0–1 fraction of the size on each axis. For example,
        // centre.x 0.5 with size.x 2 gives (0.5 + 1) / 2 = 0.75.
        _pivot = new Vector3((_center.x + _size.x * 0.5f) / _size.x, (_center.y + _size.y * 0.5f) / _size.y, (_center.z + _size.z * 0.5f) / _size.z);
    }

    /// <summary>
    /// Starts blinking the shape.
    /// </summary>
    public void StartBlink()
    {
        isBlinking = true;
        // Starts at half glow, then yo-yos between 0.5 and 1 with endless loops (-1). The tween is
        // tagged with the game tween id.
        glow = 0.5f;
        HOTween.To(this, 0.7f, new TweenParms().IntId(Config.tweenIdGame).Prop("glow",1f)
            .Loops(-1,LoopType.Yoyo));
    }

    public void StopBlink(float time = 0.5f)
    {    
        // Fades glow to 0 over the given time. isBlinking is cleared only once that tween
        // completes.
        HOTween.To(this, time, new TweenParms().IntId(Config.tweenIdGame).Prop("glow", 0f).OnComplete(OnBlinkDidFinish)); 
        
    }
    private void OnBlinkDidFinish(){
        isBlinking = false;
    }
    private void SetGlow(float strength)
    {
        _glow = strength;
        // Blends from the logical colour to glowColor, so strength 0 shows _color unchanged.
        shapeMaterial.color = Color.Lerp(_color, glowColor, strength);
    }

    public float glow{
        get{ return _glow; }
        set{
            // HOTween writes through this property by name; setting the same value does nothing.
            if(_glow != value)
            {
                SetGlow(value);
            }
        }
    }

    /// <summary>
    /// Removes the by thunderbol(Slice animation).
    /// </summary>
    public void RemoveByThunderbolt()
    {
        // Detach, glow fade-out, screen fade and shatter setup start together; the bolt follows
        // 0.25 s later.
        Detach();
		
		

        StopBlink(0.2f);

        EventManager.FadeToBlack(0.4f,0.1f,0.15f);
        _shape.InitShatterToolkit();
        StartCoroutine(PlayThunderboltAnimation(0.25f));
    }

    private IEnumerator PlayThunderboltAnimation(float delay){

        // Waits while ignoring time scale, so the effect still plays if the game is slowed or
        // paused.
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        Vector3 shapeCenterWorldPoint = GetShapeWorldCenterPoint();

        Transform boltAnim = Instantiate(_gameController.assetManager.GetGameObject("Thunderbolt Anim")).transform;
        // Setting parent keeps the world pose, so the prefab's own local rotation is saved and
        // reapplied under the effects container.
        Quaternion oRot = boltAnim.localRotation;
        boltAnim.parent = _boundaryShape.fxContainer;
        boltAnim.position = shapeCenterWorldPoint;
        boltAnim.localRotation = oRot;

        _gameController.Shake( 0.075f, 0.75f);

        // The shatter follows 0.25 s after the bolt, using the centre measured before the move.
        StartCoroutine(PlayShatterAnimation(0.25f, _shape.meshFilter.mesh, shapeCenterWorldPoint));
    }

    public Vector3 GetShapeWorldCenterPoint(){
        Matrix4x4 l2w = transform.localToWorldMatrix;
        // Transforms the mesh bounds centre into world space with this object's matrix.
        Vector3 wPos = l2w.MultiplyPoint(_shape.meshFilter.mesh.bounds.center);

        return wPos;
    }

    private IEnumerator PlayShatterAnimation(float delay, Mesh shapeMesh, Vector3 shapeCenterWorldPoint){

        //Wait for bolt
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        //Flash on the screen
        EventManager.FadeToWhite(0.1f, 0.1f);
        ShowSmokeAnim();

        int shatterCount = 3;

        //Shape make a little upper
        gameObject.transform.Translate(0,0,-0.1f);

        // The SlicePiece gives each fragment a base force and torque plus random extra within the
        // given limits.
        SlicePiece p = _shape.shape.AddComponent<SlicePiece>();

        p.force = new Vector3(-2f,3,-1);
        p.EnableRandomForce(new Vector3(2,6,-3));
        p.torque = new Vector3(0f,0f,0f);
        p.EnableRandomTorque(new Vector3(15,15,15));

        //Init shatter tool kit       
        _shape.shatter.Cuts = shatterCount;
        _shape.shatter.Shatter(shapeCenterWorldPoint);
        
      
        // _shape is cleared before the object is destroyed, so no later call uses the shattered
        // shape.
        _shape = null;

        Destroy(gameObject);
    }

    #region FIRE

    /// <summary>
    /// Sets the fire. Use only Fire Obstacle EdgeType
    /// </summary>
    /// <param name="interval">Interval.</param>
    /// <param name="isOn">If set to <c>true</c> is on.</param>
    public void SetFireModeEnabled(float interval, float delay, bool isOn)
    {
        // Resets the cycle: the timer starts at 0, no change is pending, and the burning flag
        // follows isOn at once.
        _fireModeEnabled = true;
        _fireModeInterval = interval;
        _fireModeDelay = delay;
        _isBurning = isOn;
        _fireModeTime = 0;
        fireModeChangeStatus = FireModeChangeStatus.None;

        if(fireMaterial != null && fireAnimPrefab != null){
            
            // Unity's materials getter returns a copy of the array, so slot 0 is replaced and the
            // whole array is assigned back; reading materials[0] then gives the renderer's own
            // instance.
            Material[] mats = _shape.meshRenderer.materials;
            mats[0] = fireMaterial;
            _shape.meshRenderer.materials = mats;

            fireMaterialInstance = _shape.meshRenderer.materials[0];
            fireMaterialInstance.SetFloat("_Blend", UnityEngine.Random.Range(0, 1f));


             Transform t = Instantiate(fireAnimPrefab).transform;
             t.parent = transform;
             t.localPosition = Vector3.zero;
             t.localRotation = Quaternion.identity;

             fireAnim = t.GetComponent<FireObstacleAnimation>();
             fireAnim.Init(_shape);

             // The initial state is applied with time 0, so it shows at once without a tween.
             if(isOn){
                ShowFire();
             }else{
                HideFire();
             }

        }else{
            // Without both assets, only the logic state is set and no fire visuals are created.
            Debug.LogWarning("Fire Material and Fire Animastion is not setted!");
        }
    }

    private void OnFireEnabled()
    {
        _isBurning = true;
    }

   

    
    private void ShowFire(float time = 0f){
        fireAnim.Play();
        SetTextureFireAmount(1, time);
        EventManager.ObstacleFireStatusChanged(this, true);
    }

    private void HideFire(float time = 0f){
        fireAnim.Stop(time);
        SetTextureFireAmount(0, time);
        EventManager.ObstacleFireStatusChanged(this, false);
    }
    private void SetTextureFireAmount(float amount, float time){
        if(time > 0f){
            // Tweens _fireAmount and pushes it to the material on each update; a time of 0 or less
            // applies it at once.
            HOTween.To(this, time, new TweenParms().Prop("_fireAmount", amount).OnUpdate(UpdateTextureFireAmount));
        }else{
            SetTextureFireAmount(amount);
        }
        

    }
    private void SetTextureFireAmount(float amount){
        _fireAmount = amount;
        // For example, amount 0.5 gives a colour halfway between white and fireColor; _Blend takes
        // the same value.
        fireMaterialInstance.SetColor("_Color", Color.Lerp( defaultColor,  fireColor, amount));
        fireMaterialInstance.SetFloat("_Blend", amount);
    }

    private void UpdateTextureFireAmount(){
        SetTextureFireAmount(_fireAmount);
    }

    /// <summary>
    /// Updates the fire interval. Use only Fire Obstacle EdgeType
    /// </summary>
    /// <param name="delta">Delta.</param>
    private void UpdateFireMode(float delta){
        if(!_fireModeEnabled)
        {
            return;
        }
       
        // During dragon breath the timed cycle pauses. When the break time runs out, the fire
        // returns with a 1 s fade-in, but only if it was burning before.
        if(_isDragonBreathActive)
        {
            _dragonBreathBreakTime -= delta;
            if(_dragonBreathBreakTime <= 0)
            {
                _dragonBreathBreakTime = 0;
                _isDragonBreathActive = false;
                if(_isBurningWhenDragonBreathActived)
                {
                    _isBurning = true;
                    ShowFire(1);
                }
            }
            
        }else if(_fireModeInterval > 0)
        {
            if(_fireModeDelay > 0){
                _fireModeDelay -= delta;
            }else{
                _fireModeTime += delta;
                // On each phase end the visual switches over 1 s, but _isBurning changes only
                // later. For example, a burning obstacle still reports burning for 0.5 s after
                // starting to go out.
                if(_fireModeTime >= _fireModeInterval)
                {
                    if(_isBurning)
                    {
                        fireModeChangeStatus = FireModeChangeStatus.WillOff;
                        fireStatusChangeTime = 0.5f;
                        HideFire(1);
                    }
                    else
                    {
                        fireModeChangeStatus = FireModeChangeStatus.WillOn;
                        fireStatusChangeTime = 0.75f;
                        ShowFire(1);
                       
                    }


                    _fireModeTime = 0;

                }
            }
     
                // The pending change counts down on every update once the interval is positive,
                // including while the start delay is still running.
                if(fireModeChangeStatus != FireModeChangeStatus.None){
                fireStatusChangeTime -= delta;
                    if(fireStatusChangeTime < 0){
                        _isBurning = fireModeChangeStatus == FireModeChangeStatus.WillOn;
                        fireModeChangeStatus = FireModeChangeStatus.None;
                    }
                }
           
        }
    }

    #endregion
    /// <summary>
    /// Sets the color of the shape smoothly.
    /// </summary>
    /// <param name="color">Color.</param>
    /// <param name="time">Time.</param>
    private void SetColor(Color color, float time)
    {
        if(time <= 0)
        {
            SetColor(color);
        }
        else
        {
            // A positive time tweens the color property linearly; zero or less applies it at once.
            HOTween.To(this, time, new TweenParms().Prop("color", color).Ease(EaseType.Linear));
        }
    }
    /// <summary>
    /// Sets the color of the shape.
    /// </summary>
    /// <param name="color">Color.</param>
    private void SetColor(Color color){
        
        _color = color;
        // While blinking, the glow owns the material colour; the stored _color comes back through
        // SetGlow.
        if(!isBlinking){
            shapeMaterial.color = color;
        }
    }

    public Color color{
        get{ return _color; }
        set{ 
            // Skips unchanged values, so tweens and callers don't rewrite the material for
            // nothing.
            if(_color != value)
            {
                SetColor(value);
            }
        }
    }

    private void ShowSmokeAnim(){
       
        // The smoke effect is placed at the origin of the effects container and given the shape to
        // follow.
        Transform t = Instantiate(_gameController.assetManager.GetGameObject("Obstacle Smoke")).transform;

        t.parent = _boundaryShape.fxContainer;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;

        ObstacleSmoke p = t.GetComponent<ObstacleSmoke>();
        p.Play(_shape);
    }

  
    private void ShowElectricityAnim(){
        // The electricity effect is placed the same way and initialised with the shape.
        Transform t = Instantiate(_gameController.assetManager.GetGameObject("Obstalce Electricity")).transform;
        
        t.parent = _boundaryShape.fxContainer;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;

        ObstacleElectricity p = t.GetComponent<ObstacleElectricity>();
        p.Init(_shape);
    }

	/// <summary>
	/// Leaves the current fire visuals as they are; only the appear animation and further cycling
	/// stop.
	/// </summary>
	private void StopActions(){
        if(createTweeners != null){
            StopCreateAnimation();
        }

        _fireModeEnabled = false;
    }
	
	/// <summary>
	/// Raises the dragon breath power up used event.
	/// </summary>
	private void OnDragonBreathPowerUpUsed(Direction windDirection)
	{
		// Acts only while fire mode is on. It saves the burning state, puts the fire out, fades
		// the texture over 2 s and reports not burning until the break time ends.
		if(_fireModeEnabled)
		{
			_isDragonBreathActive = true;
			_dragonBreathBreakTime = BoosterController.dragonBreathObstacleFireBreakTime;
			_fireModeTime = 0;
			_isBurningWhenDragonBreathActived = _isBurning;
			_isBurning = false;
			fireModeChangeStatus = FireModeChangeStatus.None;
            fireAnim.Dissipate(windDirection);

            SetTextureFireAmount(0, 2);
            EventManager.ObstacleFireStatusChanged(this, false);

		}
	}
	
    /// <summary>
    /// Subscribed only while enabled, so kicked or disabled obstacles ignore dragon breath.
    /// </summary>
    private void OnEnable()
    {
        RegisterEvents();
    }
    
    private void OnDisable()
    {
        UnregisterEvents();

    }
    
    /// <summary>
    /// Unsubscribing again after OnDisable is harmless, since removing a handler that is not
    /// attached does nothing.
    /// </summary>
    private void OnDestroy()
    {
        UnregisterEvents();
    }
    
    protected virtual void RegisterEvents()
    {
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
    }
    
    protected virtual void UnregisterEvents()
    {

		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
    }
    
}
