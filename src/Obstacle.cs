using UnityEngine;
using fBits.ExtensionMethods;

/// <summary>
/// Obstacle is for wooden, iron, flat iron and fire.(There is no Fire obstacle class yet in code.)
/// Obstacle defines that from wood, iron, flat iron and fire.
/// </summary>
public class Obstacle : BaseObstacle {

    /// <summary>
    /// Type of the obstacle.
    /// </summary>
    protected ObstacleType _type;
    /// <summary>
    /// Set by subclasses in Awake; a plain Obstacle keeps the enum default.
    /// </summary>
    public ObstacleType type{
        get { return _type; }
    }


    public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector3[] points, Vector2 position, float angle, MoveableRotateType rotationType, PathData pathData = null, float speed = -1, float rotationSpeed = -1)
    {
        // Only positive values override; the default -1 keeps the speeds already set on the
        // object.
        if(speed > 0)
        {
            _speed = speed;
        }
        if(rotationSpeed > 0)
        {
            _rotationSpeed = rotationSpeed;
        }

        base.Init(controller, shape, parent, points, position, angle, rotationType, pathData);
    }
}
