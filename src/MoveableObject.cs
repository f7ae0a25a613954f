/*
 * Moves an object over a shape each frame, either freely or along a path. Update scales the frame
 * time by both speed factors and clamps it, UpdateLogic advances the cached _position and
 * rotation, and UpdateTransform then writes them to the transform. Without a path the object
 * drifts by _velocity, spins at a fixed rate, and CollideWithShape pushes it out and reflects its
 * velocity when the boundary check reports an overlap. With a path, elapsed time on the path
 * becomes a percent and a world point, and the direction flips at open ends or on boundary
 * contact. Frequent quick flips tween the speed factor to zero. Init must run first, because
 * SetPath divides by _speed and needs the shape's depth.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *	Базовый класс, реализующий движение объекта по фигуре, а так же
 *  вокруг и по пути.
 * 
 *  Класс унаследован от ObjectOnShape и дополнен рядом параметров, 
 *  а так же модификацие поведения объекта - каждый метод рассчитан
 *  так, чтобы оставить родительский класс корректно работать
 */


public class MoveableObject : ObjectOnShape {
	
	/// <summary>
	/// Upper bound for the scaled frame step. At 60 fps a step of 0.0167 passes unchanged, but a
	/// 0.2 s hitch is cut to 0.05, so one long frame cannot move the object far in a single step.
	/// </summary>
	protected const float MAX_DELTA					= 0.05f;
	/// <summary>
	/// Spline sample count per whole unit of path length, and also the minimum count. A length of
	/// 2.7 gives (int)2.7 * 150 = 300; a length of 0.5 gives 0, raised to 150.
	/// </summary>
	protected const int splineSegmentsUnit			= 150;
	
	[SerializeField]
	[Header("Moveable Object Settings")]
	protected bool _isMoving						= true;					// move? for outside use
	[SerializeField]
	protected float _speed;															// линейная скорость
	[SerializeField]
	protected float _rotationSpeed					= 100f;					// скорость вращения

    // enchanced rotation
    [SerializeField]
    [Range(0f, 1f)]
    protected float rotationResponseOnRoute         = 0.1f;

	/// <summary>
	/// Angle in degrees around Z. The rotated center and the boundary check also read it, not only
	/// the rendered rotation.
	/// </summary>
	protected float _rotationAngle;													// текущий угол поворота
	protected float _rotationAngleTo;												// требуемый угол поворота
	/// <summary>
	/// Chosen in Init. SetPath turns the two Pinpon types into CW or CCW when the path is closed.
	/// </summary>
	protected MoveableRotateType _rotateType;										// тип поворота			

	protected Vector3 _position						= Vector3.zero;				// позиция
	protected Vector3 _velocity						= Vector3.zero;				// текущий вектор движения
	protected Quaternion _rotation					= Quaternion.identity;		// текущий вращение
	
	/// <summary>
	/// Tweened through the speedFactor property by SetSpeedFactor. It scales time, not distance, so
	/// at 0 both path travel and free spin stop.
	/// </summary>
	protected float _speedFactor					= 1f;					// коэффициент ускорения/торможения
	/// <summary>
	/// Public field so that _SetInnerSpeedFactor can tween it by name. It is multiplied with
	/// _speedFactor in Update and currentSpeed.
	/// </summary>
	[System.NonSerialized]
	public float _innerSpeedFactor 					= 1f;

    // путь
	protected Vector3[] path;														// массив позиций пути
	/// <summary>
	/// Length in world units, measured as a spline or as a polyline depending on isSpline.
	/// </summary>
	protected float pathTotalLength;												// длина пути
	protected miraTo.Direction directionOnPath;										// направление движения по пути
	/// <summary>
	/// percentOnPath is the 0..1 parameter along the path. positionOnPath is the distance covered
	/// from the start. timeOnPath runs between 0 and durationOnPath.
	/// </summary>
	protected float percentOnPath;													// текущая позиция на пути
	protected float positionOnPath;													// текущая позиция на пути
	protected float durationOnPath;													// текущая длительность движения
	protected float timeOnPath;														// текущее время движения по пути
	protected int splineSegments;													// длина кривой
	protected bool closedPath;														// пути замкнут
	protected bool _hasPath							= false;				// имеется пути движения

    protected bool isSpline                         = true;

    /// <summary>
    /// Start state on the path, filled once by GetInitialPathPosition. oTimeOnPath = -1 marks it as
    /// not yet computed, so every later SetPath reuses the first result.
    /// </summary>
    float oPositionOnPath                           = 0;                // initial position on path
    float oPercentOnPath                            = 0;                // initial percent on path
    float oTimeOnPath                               = -1;               // initial time on path
    float oRotationAngleOnPath                      = 0;                // initial rotation angle on path
    Vector3 oPosition                               = Vector3.zero;     // initial world position on path
	
    //-----------------------------------------------------

    public bool isMoving { 
		get { return _isMoving; }
	}

	public bool isRotating { 
		get { return _rotateType != MoveableRotateType.DoNotRotate; }
	}

	public Vector3 position { 
		get { return _position; }
	}

	public Vector3 velocity { 
		get { return _velocity; }
	}
	
	public Quaternion rotation { 
		get { return _rotation; }
	}

	public bool hasPath { 
		get { return _hasPath; }
	}
	
	public override Vector3 center { 
		// Rotates the model center by the current spin angle, so the reported center follows the
		// object as it turns.
		get { return miraTo.Math.RotateVector(_center, _rotationAngle); }
	}

    public float defaultSpeed {
        get { return _speed; }
    }

    public float currentSpeed {
        // Effective speed, e.g. 2 * 0.5 * 1 = 1. Update applies these same factors to time rather
        // than to _speed.
        get { return _speed * _speedFactor * _innerSpeedFactor; }
    }

	public float speedFactor {
		get { return _speedFactor; }
		set { _speedFactor = value; }
	}

    /// <summary>
    /// Seconds of scaled time since the last direction flip on the path.
    /// </summary>
    protected float directionChangeTime             = 0;
    /// <summary>
    /// Counts flips that came less than 0.2 s after the previous one. Nothing here lowers it again.
    /// </summary>
    protected int shortDirectionChangeCount         = 0;
    /// <summary>
    /// Once set, the stall check in UpdatePositionByPath is skipped. Nothing here clears it.
    /// </summary>
    protected bool stacked                          = false;

    //-----------------------------------------------------

    // инициализация
    protected void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float rotationAngle, MoveableRotateType rotationType, PathData pathData) {
		
		// создадим родительскую ноду
		base.Init(controller, shape, parent, position, Quaternion.AngleAxis(rotationAngle, Vector3.forward));

        // Read back after base.Init, so it already holds the shape depth in Z.
        _position = transform.localPosition;
        _rotation = Quaternion.AngleAxis(rotationAngle, Vector3.forward);
		_rotateType = rotationType;
			
		// Converts the heading to a velocity, e.g. 90 degrees at speed 2 gives (0, 2). Z stays 0,
		// and SetPath clears the whole vector when a valid path is given.
		float xyAngleAsRadians = velocityAngle * Mathf.Deg2Rad;
		_velocity.x = Mathf.Cos(xyAngleAsRadians) * _speed;
		_velocity.y = Mathf.Sin(xyAngleAsRadians) * _speed;		

        // путь
        SetPath(pathData);
    }

    /// <summary>
    /// Empty override; all setup happens in Init.
    /// </summary>
    protected override void Start() {

    }
	
	// Update is called once per frame
	protected override void Update()
    {
        // Example: deltaTime 0.02 with factors 0.5 and 1 gives 0.01; deltaTime 0.1 with both
        // factors at 1 is capped to 0.05.
        float delta = Mathf.Min(Time.deltaTime * _speedFactor * _innerSpeedFactor, MAX_DELTA);

        // Logic runs first, so the transform always shows this frame's result.
        UpdateLogic(delta);
        UpdateTransform(delta);
    }

    // пересчет логики объекта
    protected virtual void UpdateLogic(float delta)
    {
        // если двигаемся - пересчитаем
        if (!_isMoving)
            return;
		
		// движение по пути
		if (path != null) {
			// Path travel replaces both free spin and the shape bounce.
			UpdatePositionByPath(delta);
			return;
		}
		
		// вращение
		UpdateFreeMovementRotation(delta);
		
		// behaviour
		CollideWithShape(new Vector3(_position.x + _velocity.x * delta, _position.y + _velocity.y * delta, _position.z), out _position, out _velocity);
    }

    // обновление положения и повражения объекта
    protected virtual void UpdateTransform(float delta)
    {
        // The only place the cached pose reaches the transform; UpdatePositionAndRotation only
        // changes the cache.
        transform.localPosition = _position;
        transform.localRotation = _rotation;
    }

    // обновление вращения при свободном движении
    protected virtual void UpdateFreeMovementRotation(float delta)
    {
        // вращение
		if (_rotateType == MoveableRotateType.CW) {
			// CW lowers the angle and CCW raises it. Rotation is rebuilt from the angle each
			// frame.
			_rotationAngle -= _rotationSpeed * delta;
            _rotation.eulerAngles = new Vector3( 0, 0, _rotationAngle );
        }
		else if (_rotateType == MoveableRotateType.CCW) {
			_rotationAngle += _rotationSpeed * delta;
            _rotation.eulerAngles = new Vector3(0, 0, _rotationAngle);
        }
    }
	
	// отскок от фигуры
	protected bool CollideWithShape(Vector3 position, out Vector3 newPosition, out Vector3 newVelocity) {
		
		// The proposed position is returned unchanged unless the boundary reports an overlap.
		newPosition	= position;
		
		// проверка на фигуре
        Vector2 boundaryIntersectionVector = GetBoundaryShapeIntersectionVector(position, _rotationAngle);

        // A non-zero vector means overlap. Subtracting it moves the point back, and the velocity
        // is mirrored by miraTo.Math.ReflectVector against the vector's perpendicular. The base
        // GetBoundaryShapeIntersectionVector returns zero, so a bounce needs a subclass override.
        if (boundaryIntersectionVector.x != 0 || boundaryIntersectionVector.y != 0) {

            newPosition.x -= boundaryIntersectionVector.x;
            newPosition.y -= boundaryIntersectionVector.y;

                        newVelocity = miraTo.Math.ReflectVector(_velocity, miraTo.Math.GetVectorPerpendicular(boundaryIntersectionVector));

            return true;
        }
		
		// No overlap: the position and velocity come back as they were.
		newPosition.x 		= position.x;
		newPosition.y 		= position.y;
		newVelocity 		= _velocity;
		
		return false;
	}
	
	// обновление поределния по пути
	protected void UpdatePositionByPath(float delta, bool ignoreStack = false)
    {
        // запомним
        float oldTimeOnPath = timeOnPath;
        // Snapshot of path state and pose, restored further down if the new point overlaps the
        // boundary.
        float oldPercentOnPath = percentOnPath;
        float oldPositionOnPath = positionOnPath;
        float oldAngle = _rotationAngle;
        Vector3 oldPosition = _position;
        // closedJumpDetected marks a wrap on a closed path. bumpedIntoEdge marks an open end or a
        // boundary hit, and both cases flip the direction at the end.
        bool closedJumpDetected = false;
        bool bumpedIntoEdge = false;
		
		// update time
        if (directionOnPath == miraTo.Direction.Forward) { // forward direction

            timeOnPath += delta;

            // отскок от концов пути
            if (timeOnPath > durationOnPath)
            {
                // A closed path wraps to its start. With duration 4, 3.98 + 0.05 = 4.03 becomes 0,
                // and the 0.03 overshoot is dropped.
                if (closedPath)
                {   // native path bump
                    timeOnPath = 0;
                    positionOnPath = 0;
                    percentOnPath = 0;
                    closedJumpDetected = true;
                }
                else
                { // inverting close path
                    // An open path is clamped at its end and flagged, so the next frames travel
                    // backwards.
                    timeOnPath = durationOnPath;
                    positionOnPath = pathTotalLength;
                    percentOnPath = 1;
                    bumpedIntoEdge = true;
                }
            }

        }
        else { 	// reverse direction 

            // Reverse travel counts time down, and the same wrap or clamp rules apply at 0.
            timeOnPath -= delta;

            if (timeOnPath < 0) { // no progress on path

                if (closedPath)
                {   // native path bump
                    timeOnPath = durationOnPath;
                    positionOnPath = pathTotalLength;
                    percentOnPath = 1;
                    closedJumpDetected = true;
                }
                else
                {   // inverting close path
                    timeOnPath = 0;
                    percentOnPath = 0;
                    positionOnPath = 0;
                    bumpedIntoEdge = true;
                }
            }
        }

        // расчитаем позицию на пути (time to percent)
        float _percentOnPath = closedPath ? timeOnPath / durationOnPath : Ixtefen.Tweens.Tweens.SineEaseInOut(timeOnPath / durationOnPath);
        // Closed paths map time to percent linearly; open paths use SineEaseInOut, so the object
        // slows near both ends. The value is the distance still to cover this frame, e.g. length
        // 10 at percent 0.5 with 4.8 already covered gives 0.2.
        float _positionOnPath = pathTotalLength * _percentOnPath - positionOnPath;

        // A step against the current direction is zeroed, so the eased curve never pulls the
        // object backwards.
        if (((directionOnPath == miraTo.Direction.Forward) && (_positionOnPath < 0)) ||
            ((directionOnPath == miraTo.Direction.Reverse) && (_positionOnPath > 0)))
            _positionOnPath = 0;

        Vector3 position;

        // splines
        if (isSpline) {

            float distanceFromLastPoint;
            // The spline percent is advanced by the distance step, and positionOnPath adds the
            // distance the helper reports. This keeps the spline parameter and the travelled
            // length separate, which uneven spline parameterization needs.
            percentOnPath = miraTo.Math.SplinePercentWithConstantSpeed(path, percentOnPath, _positionOnPath, splineSegments, out distanceFromLastPoint);
            positionOnPath += distanceFromLastPoint;

            // Position
            position = iTween.PointOnPath(path, percentOnPath);
        }
        // line
        else {
            // On a polyline, percent and distance are proportional, so both come straight from the
            // eased value.
            percentOnPath = _percentOnPath;
            positionOnPath = pathTotalLength * percentOnPath;

            // Position
            position = miraTo.Math.PointOnLine(path, pathTotalLength, percentOnPath);
        }


        // Rotate
        if (_rotateType == MoveableRotateType.PinponOnPath || _rotateType == MoveableRotateType.ReversePinponOnPath) {
			
			// pinpon rotation
			float angleDelta;
			
			// The spin follows the distance rolled this frame.
			if (!closedJumpDetected) {
				angleDelta = positionOnPath - oldPositionOnPath;
			}
			else {
				// Across a wrap the raw difference would be about minus the path length. Adding
				// the length fixes it, e.g. length 10 going forward from 9.95 to 0.03 gives 0.08.
				angleDelta = (directionOnPath == miraTo.Direction.Forward) ? positionOnPath + pathTotalLength - oldPositionOnPath : positionOnPath - oldPositionOnPath - pathTotalLength;
			}
			
			// Converts distance to degrees. Moving 0.1 at _speed 2 with _rotationSpeed 100 gives 5
			// degrees.
			angleDelta = angleDelta / _speed * _rotationSpeed;

            // PinponOnPath negates the angle, so forward travel lowers it; ReversePinponOnPath
            // keeps the positive sign.
            if (_rotateType == MoveableRotateType.PinponOnPath)
                angleDelta *= -1;

            _rotationAngle += angleDelta;
		}
        else if (_rotateType == MoveableRotateType.ByPath) {

            // threshold
            if (timeOnPath > 0 && timeOnPath < durationOnPath)
            {
                // get direction
                float dx = position.x - _position.x;
                float dy = position.y - _position.y;

                // если пути замкнутые, то двигается вперед
                // незамкнутыt ходят до упора
                // проверка, что не ноль
                if (Mathf.Abs(dx) > 0.000001f || Mathf.Abs(dy) > 0.000001f)
                {
                    // Target heading is the angle from +X to this frame's displacement. Moves
                    // under 1e-6 keep the old target. Reverse travel, and a forward frame that hit
                    // an end, add 180 degrees to it.
                    _rotationAngleTo = miraTo.Math.Angle2D(1, 0, dx, dy);

                    // CAUTION: enchanced rotation
                    if ((directionOnPath == miraTo.Direction.Reverse && !bumpedIntoEdge) || (directionOnPath == miraTo.Direction.Forward && bumpedIntoEdge))
                        _rotationAngleTo += 180;
                }

                // add some lag on rotation
                if (rotationResponseOnRoute == 1)
                {
                    // A response of 1 snaps to the target; any other value eases toward it.
                    _rotationAngle = _rotationAngleTo;
                }
                else
                {
                    if (_rotationAngleTo != _rotationAngle)
                    {
                        // primarily, bring _rotationAngleTo into the (-360, 360) range
                        _rotationAngleTo %= 360;

                        // secondarily, just think about journey from 180 to -180
                        // this is a bad situation: 180 degree change happens instantly, 1 frame time

                        while (Mathf.Abs(_rotationAngle - _rotationAngleTo) > 180)
                        {
                            // Unwraps the target to within 180 degrees of the current angle. With
                            // angle 170 and target -175 the gap is 345, so the target becomes 185
                            // and the object turns 15 degrees the short way.
                            if (_rotationAngleTo > _rotationAngle)
                                _rotationAngleTo -= 360;
                            else
                                _rotationAngleTo += 360;

                        }
                        // Covers rotationResponseOnRoute of the remaining gap each frame, e.g. 0.1
                        // of 15 degrees is 1.5. The step is per frame and does not scale with
                        // delta.
                        _rotationAngle += (_rotationAngleTo - _rotationAngle) * rotationResponseOnRoute;

                    }
                }

            }
        }
        else if (_rotateType == MoveableRotateType.CW || _rotateType == MoveableRotateType.CCW) {
            // Constant spin while on the path, with the same signs as free movement.
            _rotationAngle += _rotationSpeed * delta * (_rotateType == MoveableRotateType.CW ? -1 : 1);
        }

        // commit new position and rotation
        UpdatePositionAndRotation(position, _rotationAngle);

        // проверка на фигуре
        Vector2 boundaryIntersectionVector =  GetBoundaryShapeIntersectionVector(position, _rotationAngle);

        // Overlap on the path: time, percent, distance and pose are rolled back, and the hit
        // counts as a bump, so the object turns around. UpdatePositionAndRotation is therefore
        // called twice this frame.
        if (boundaryIntersectionVector.x != 0 || boundaryIntersectionVector.y != 0) 
        {
            bumpedIntoEdge = true;

            timeOnPath = oldTimeOnPath;
            percentOnPath = oldPercentOnPath;
            positionOnPath = oldPositionOnPath;

            // вернем старую позицию
            UpdatePositionAndRotation(oldPosition, oldAngle);
            _rotationAngle = oldAngle;
        }

        // change direction
        if (bumpedIntoEdge)
        {
            // обработаем изменение направления
            // если часто это было, то сломаем овечку
            directionOnPath = (directionOnPath == miraTo.Direction.Forward) ? miraTo.Direction.Reverse : miraTo.Direction.Forward;

            // камень не ходит, он катится
            if (ignoreStack)
                return;

            // Callers passing ignoreStack flip direction but skip stall detection and leave the
            // timer untouched.
            if (!stacked)
            {
            // если меняет направление слишком часто, то тормозится и никогда не возвращается
            // если меняет постоянно часто, то восстановится
            if (directionChangeTime < 0.2f)
            {
                // The counter only grows. The fourth flip that comes within 0.2 s of its
                // predecessor, at any point, tweens speedFactor to 0 over 0.5 s and sets stacked.
                if (++shortDirectionChangeCount > 3)
                {
                    SetSpeedFactor(0, 0.5f);
                    stacked = true;
                }
            }
            }

            // Restarts the interval measured to the next flip.
            directionChangeTime = 0;
        }
        else
        {
            // Adds scaled frame time between flips, so a slowed object needs longer in real time
            // to reach 0.2.
            if (!ignoreStack)
                directionChangeTime += delta;
        }
	}
	
	// установка пути
    virtual protected void SetPath(PathData data)
    {
        // Null data or fewer than two points leaves any earlier path, and the velocity, as they
        // were.
        if (data == null)
            return;

        List<Vector3> points = data.points;

        if (points == null || points.Count < 2)
            return;

        _hasPath = true;

        int n = points.Count;
        float shapeZ = GetShapeOnZ();

        // Copies the points and flattens them onto the shape's front depth.
        path = points.ToArray();

        for (int i = 0; i < n; i++)
            path[i].z = shapeZ;

        directionOnPath = data.reverseDir ? miraTo.Direction.Reverse : miraTo.Direction.Forward;
        // A spline needs at least three points; two points always travel as a line.
        isSpline = n > 2 ? data.spline : false;
        // Closed only when the first and last points match exactly in X and Y.
        closedPath = (path[0].x == path[n - 1].x && path[0].y == path[n - 1].y);
        pathTotalLength = 0;
        // Path travel does not use the velocity.
        _velocity = Vector3.zero;

        if (closedPath)
        {
            // A closed path never reverses, so the rolling spin becomes a constant spin in the
            // matching direction.
            if (_rotateType == MoveableRotateType.PinponOnPath)
                _rotateType = MoveableRotateType.CW;
            else if (_rotateType == MoveableRotateType.ReversePinponOnPath)
                _rotateType = MoveableRotateType.CCW;
        }

        if (isSpline)
        {
            pathTotalLength = iTween.PathLength(path);
            // Sample count grows with length, e.g. 1.9 gives 150 and 3.2 gives 450.
            splineSegments = Mathf.Max((int)pathTotalLength * splineSegmentsUnit, splineSegmentsUnit);
        }
        else {
            pathTotalLength = miraTo.Math.LineLength(path);
        }

        // Traversal time at base speed, e.g. length 10 at _speed 2 takes 5 s.
        durationOnPath = pathTotalLength / _speed;

        // calc initial position
        if (oTimeOnPath == -1f)
            GetInitialPathPosition(data.positionOnPath, out oPositionOnPath, out oPercentOnPath, out oTimeOnPath, out oRotationAngleOnPath, out oPosition);

        // position
        positionOnPath = oPositionOnPath;
        // Applies the cached start, so the object begins at the requested fraction of the path.
        percentOnPath = oPercentOnPath;
        timeOnPath = oTimeOnPath;

        // make the first sight as good as possible
        _rotationAngleTo = _rotationAngle = oRotationAngleOnPath;

        // Places the object right away, so its first rendered frame already sits on the path.
        UpdatePositionAndRotation(oPosition, oRotationAngleOnPath);

        UpdateTransform(0.01f);
    }

    /**
     * Определение начального положения для старта
     **/
    protected void GetInitialPathPosition(float targetPercent, out float position, out float percent, out float time, out float angle, out Vector3 worldPosition)
    {
        // Outputs stay at these values when the first sample already passes targetPercent, e.g.
        // for a target of 0.
        position = 0;
        percent = 0;
        time = 0;
        angle = 0;

        float _time = 0;
        float _position = 0;
        float _percent = 0;
        float _percentOnPath = 0;

        do
        {
            // Replays forward travel from time 0 in 0.016 s steps, using the same mapping as
            // UpdatePositionByPath, until the percent exceeds targetPercent or time reaches the
            // end.
            _time += 0.016f;

            // there is no way forward
            if (_time > durationOnPath)
                _time = durationOnPath;

            // расчитаем позицию на пути (time to percent)
            float targetPercentOnPath = closedPath ? _time / durationOnPath : Ixtefen.Tweens.Tweens.SineEaseInOut(_time / durationOnPath);
            // Distance to advance this step. Negative values are dropped, as in the per-frame
            // update.
            float delta = pathTotalLength * targetPercentOnPath - _position;

            if (delta < 0)
                delta = 0;

            if (isSpline)
            {
                float distanceOnPath;
                _percentOnPath = miraTo.Math.SplinePercentWithConstantSpeed(path, _percentOnPath, delta, splineSegments, out distanceOnPath);
                _position += distanceOnPath;
            }
            else
            {
                _percentOnPath = targetPercentOnPath;
                _position = pathTotalLength * _percentOnPath;
            }

            // Breaks before saving the sample, so the outputs hold the last sample not past the
            // target. _percentOnPath keeps the first sample past it, which serves as the
            // look-ahead point.
            if (_percentOnPath > targetPercent)
                break;

            position = _position;

            // Keeps the previous sample for the case where the target is 1 and no look-ahead
            // exists.
            _percent = percent;
            percent = _percentOnPath;
            time = _time;
        } 
        while (_time < durationOnPath);

        // Position
        worldPosition = isSpline ? iTween.PointOnPath(path, percent) : miraTo.Math.PointOnLine(path, pathTotalLength, percent);

        // Angle by Path
        if (_rotateType == MoveableRotateType.ByPath)
        {
            // direction
            float dx;
            float dy;

            // Below 1 the heading points from the start toward the next sample. At 1 the loop runs
            // to the end, so the heading comes from the previous sample toward the end.
            if (targetPercent < 1)
            {
                Vector3 target = isSpline ? iTween.PointOnPath(path, _percentOnPath) : miraTo.Math.PointOnLine(path, pathTotalLength, _percentOnPath);

                dx = target.x - worldPosition.x;
                dy = target.y - worldPosition.y;
            }
            else
            {
                Vector3 target = isSpline ? iTween.PointOnPath(path, _percent) : miraTo.Math.PointOnLine(path, pathTotalLength, _percent);

                dx = worldPosition.x - target.x;
                dy = worldPosition.y - target.y;
            }

            // Points closer than 1e-6 leave the angle at 0.
            if (Mathf.Abs(dx) > 0.000001f || Mathf.Abs(dy) > 0.000001f)
                angle = miraTo.Math.Angle2D(1, 0, dx, dy);
        }
    }

    // обновление позиции и угла посоения
    protected virtual void UpdatePositionAndRotation(Vector3 newPosition, float angle)
    {
        // Changes only the cached pose. Overrides can react to each move, including the rollback
        // on a boundary hit.
        _position = newPosition;
        _rotationAngle = angle;
        _rotation.eulerAngles = new Vector3(0, 0, _rotationAngle);
    }

    // получение вектора перескечения со стороной фигуры
    protected virtual Vector2 GetBoundaryShapeIntersectionVector(Vector2 position, float angle)
    {
        // No overlap by default, so neither free bounces nor path rollbacks happen here.
        return Vector2.zero;
    }
	
	// установка слоя объекта и дочерних элементов
	public void SetLayer(int newLayer) {
		Ixtefen.Utils.SetLayerRecursively(gameObject, newLayer);
	}
	
	// установить коэффициент ускорения/торможения
	public void SetSpeedFactor(float to, float time, string onCompleteFunc = null) {
		
		// The clamp means this factor can only slow the object, never speed it up. HOTween changes
		// the property once per Update under the game tween id.
		to = Mathf.Clamp(to, 0, 1);
		
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
		parms.IntId(miraTo.Config.tweenIdGame);
		parms.Prop("speedFactor", to);
		parms.UpdateType(Holoville.HOTween.UpdateType.Update);
		// The callback name is invoked on this gameObject when the tween ends; null or empty means
		// no callback.
		if (onCompleteFunc != null && onCompleteFunc != string.Empty) parms.OnComplete(gameObject, onCompleteFunc);
		Holoville.HOTween.HOTween.To(this, time, parms);
	}
	
	public void _SetInnerSpeedFactor(float to, float time, string onCompleteFunc = null) {
		
		to = Mathf.Clamp(to, 0, 1);
		
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
		parms.IntId(miraTo.Config.tweenIdGame);
		// Same as SetSpeedFactor but drives the public _innerSpeedFactor field, so the two
		// slowdowns combine by multiplication.
		parms.Prop("_innerSpeedFactor", to);
		parms.UpdateType(Holoville.HOTween.UpdateType.Update);
		if (onCompleteFunc != null && onCompleteFunc != string.Empty) parms.OnComplete(gameObject, onCompleteFunc);
		Holoville.HOTween.HOTween.To(this, time, parms);
	}
}
