/*
 * Edit-mode Unity component that holds the loaded levels and the current selections for a level
 * editor, and draws them as gizmos while its object is selected. Other code fills levels and sets
 * selectedLevel, levelModeIndex and the selected indices; -1 means nothing is selected.
 * OnDrawGizmosSelected draws the selected level's outline edges, the movement paths of saw stars
 * in the current mode, of obstacles and of electric pods, and lines between connected pods.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixtefen;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Unity does not serialize these fields, so they are not stored with the scene or prefab and
    /// must be set by code.
    /// </summary>
    [System.NonSerialized]
    public int version;
    [System.NonSerialized]
    public int levelModeIndex;
    [System.NonSerialized]
    public string levelFilePath;
    [System.NonSerialized]
    public List<LevelData> levels = new List<LevelData>();
    [System.NonSerialized]
    public int selectedLevel = -1;
    [System.NonSerialized]
    public int selectedStar = -1;
    [System.NonSerialized]
    public int selectedPod = -1;
    [System.NonSerialized]
    public int selectedObstacle = -1;

    /// <summary>
    /// A selected path draws cyan; every other path draws white at half alpha.
    /// </summary>
    private Color defaultPathColorActive = Color.cyan;
    private Color defaultPathColorPassive = new Color(1, 1, 1, 0.5f);
    /// <summary>
    /// Color of the line drawn between two connected electric pods.
    /// </summary>
    private Color electricityColor = new Color(0.38f, 0.77f, 1);

    /// <summary>
    /// Suffix string for level data, stored without a leading dot.
    /// </summary>
    public static readonly string levelDataSuffix = "led";

    /// <summary>
    /// Unity calls this only while the object is selected, and nothing is drawn unless a level is
    /// selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (selectedLevel != -1)
        {
            LevelData data = levels[selectedLevel];

            LevelShapeData shapeData = levels[selectedLevel].shape;
            List<LevelShapePointData> points = shapeData.points;

            int nextIndex = 0;

            // Counts the non-cutable points seen so far; each one takes the next ironEdgeSettings
            // entry, so that list needs one entry per non-cutable point. Those edges draw magenta
            // when fire mode is enabled and red otherwise; cutable edges draw green.
            int ironIndex = 0;

            int countOfPoints = points.Count;

            for (int c = 0; c < countOfPoints; c++)
            {
                // Wraps to 0 so the last point joins the first and closes the outline, e.g. with 4
                // points, c=3 connects to 0.
                nextIndex = (c + 1) % countOfPoints;

                //Edge Color
                if (points[c].type == PointType.Cutable)
                    Gizmos.color = Color.green;
                else
                    Gizmos.color = shapeData.ironEdgeSettings[ironIndex++].fireModeEnabled ? Color.magenta : Color.red;

                // Each edge runs from point c to its successor, so an outline of n points gives n
                // lines.
                Gizmos.DrawLine(points[c].point, points[nextIndex].point);
            }

            // Stars are stored per mode, and levelModeIndex picks which list is drawn.
            List<LevelStarData> stars = data.stars[levelModeIndex];
            if (stars != null)
            {
                for (int c = 0; c < stars.Count; c++)
                {
                    LevelStarData cData = stars[c];
                    // Only saw stars have their path drawn.
                    if (cData.type == StarType.Saw)
                    {
                        PathData pathData = cData.pathData;
                        List<Vector3> cPoints = pathData.points;

                        Color pathColor = c == selectedStar ? defaultPathColorActive : defaultPathColorPassive;

                        // A path needs at least two points before there is anything to draw.
                        if (cPoints.Count > 1)
                        {
                            // With spline set, iTween draws a curve through the points; otherwise
                            // it draws straight segments between them.
                            if (pathData.spline)
                            {
                                iTween.DrawPath(cPoints.ToArray(), pathColor);
                            }
                            else
                            {
                                iTween.DrawLine(cPoints.ToArray(), pathColor);
                            }
                        }
                    }
                }
            }

            List<LevelObstacleData> obstacles = data.obstacles;
            if (obstacles != null)
            {
                for (int c = 0; c < obstacles.Count; c++)
                {
                    LevelObstacleData cData = obstacles[c];
                    PathData pathData = cData.pathData;
                    // Obstacles without pathData do not move along a path and are skipped.
                    if (pathData != null)
                    {
                        List<Vector3> cPoints = pathData.points;

                        Color pathColor = c == selectedObstacle ? defaultPathColorActive : defaultPathColorPassive;

                        if (cPoints.Count > 1)
                        {
                            if (pathData.spline)
                            {
                                iTween.DrawPath(cPoints.ToArray(), pathColor);
                            }
                            else
                            {
                                iTween.DrawLine(cPoints.ToArray(), pathColor);
                            }
                        }
                    }
                }
            }

            List<LevelElectricPodData> electricPods = data.electricPods;
            if (electricPods != null)
            {
                for (int c = 0; c < electricPods.Count; c++)
                {
                    LevelElectricPodData cData = electricPods[c];

                    PathData pathData = cData.pathData;
                    if (pathData != null)
                    {
                        List<Vector3> cPoints = pathData.points;

                        Color pathColor = c == selectedObstacle ? defaultPathColorActive : defaultPathColorPassive;

                        if (cPoints.Count > 1)
                        {
                            if (pathData.spline)
                            {
                                iTween.DrawPath(cPoints.ToArray(), pathColor);
                            }
                            else
                            {
                                iTween.DrawLine(cPoints.ToArray(), pathColor);
                            }
                        }
                    }


                    // A negative connectId means no link. Otherwise the pod with that id is looked
                    // up, and a line is drawn between the two positions only if that pod is found.
                    if (cData.connectId >= 0)
                    {
                        Gizmos.color = electricityColor;

                        LevelElectricPodData connectedData = LevelElectricPodData.Find(electricPods, cData.connectId);
                        if (connectedData != null)
                        {
                            Gizmos.DrawLine(cData.position, connectedData.position);
                        }
                    }
                }
            }
        }
    }
}
