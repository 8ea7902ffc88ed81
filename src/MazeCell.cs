using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the dungeon grid: four walls, its lights and the banners hanging on its walls, plus
/// the type, exit directions and door side that MazeGenerator gives it.
/// </summary>
public class MazeCell : MonoBehaviour
{
    [Header("Walls")]
    [SerializeField] private GameObject _frontWall; // +z
    [SerializeField] private GameObject _backWall;  // -z
    [SerializeField] private GameObject _leftWall;  // -x
    [SerializeField] private GameObject _rightWall; // +x

    [Header("Lights And Banners")]
    [SerializeField] private GameObject[] _lights;
    [SerializeField] private List<GameObject> _banners;

    [Header("Cell State")]
    [SerializeField] private CellType _cellType = CellType.Maze;
    [SerializeField] private MazeExitDirection _mazeExitDirection = MazeExitDirection.None;
    [SerializeField] private CellRoomEdge _doorDirection = CellRoomEdge.none;
    [SerializeField] private bool _isVisited;

    public CellType ThisCellType => _cellType;
    public MazeExitDirection ThisMazeExitDirection => _mazeExitDirection;
    public CellRoomEdge DoorDirection => _doorDirection;
    public bool IsVisited => _isVisited;

    public void SetCellType(CellType newType)
    {
        _cellType = newType;
    }

    /// <summary>
    /// Directions are OR'd together, so a corner cell holds two.
    /// </summary>
    public void AddToMazeExitDirections(MazeExitDirection direction)
    {
        _mazeExitDirection |= direction;
    }

    public void SetCellRoomEdge(CellRoomEdge edge)
    {
        _doorDirection = edge;
    }

    public void Visit()
    {
        _isVisited = true;
    }

    #region Walls
    public void ClearFrontWall() { ClearWall(_frontWall); }
    public void ClearBackWall() { ClearWall(_backWall); }
    public void ClearLeftWall() { ClearWall(_leftWall); }
    public void ClearRightWall() { ClearWall(_rightWall); }

    public void ClearAllWalls()
    {
        ClearFrontWall();
        ClearBackWall();
        ClearLeftWall();
        ClearRightWall();
    }

    // Banners hang on the walls, so destroying a wall takes its banners with it.
    private void ClearWall(GameObject wall)
    {
        if (wall != null)
        {
            Destroy(wall);
        }
    }
    #endregion

    /// <summary>
    /// Lights on a wall that has been cleared are gone, so only the ones still standing switch on.
    /// </summary>
    public void SetUpLights()
    {
        foreach (GameObject cellLight in _lights)
        {
            if (cellLight != null)
            {
                cellLight.SetActive(true);
            }
        }
    }

    public bool IsBannerCell()
    {
        return _banners.Count > 0;
    }

    public List<GameObject> GetCellsBanners()
    {
        return _banners;
    }
}
