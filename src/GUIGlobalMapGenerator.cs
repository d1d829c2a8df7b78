/*
 * Builds a grid of sector tiles for the global map and places markers on it. init must run first:
 * it reads the grid dimensions, finds the GridLayoutGroup and spawns the tiles, which also sets
 * _sectorSize, used by every later position calculation. updateData hides the selection marker and
 * repositions the home and "you are here" markers. clickInSector turns the mouse position into a
 * cell, moves the selection marker there and stores that cell's world position. goToSelectedSector
 * later sends the camera to that position and hides the parent dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIGlobalMapGenerator : MonoBehaviour
{
    [Header("Public vars")]
    public GUISector _sectorPrefab;
    public RectTransform _selectionPoint;
    public RectTransform _homeImage;
    public RectTransform _youAreHereSignal;

    private GridLayoutGroup _nodes;
    /// <summary>
    /// These are defaults only; init overwrites both counts from Constants.
    /// </summary>
    private int _totalSectorsX = 37;
    private int _totalSectorsY = 37;
    /// <summary>
    /// Gap in pixels between cells, used for both the layout spacing and the cell size reduction.
    /// </summary>
    private int _spacing = 5; //is the same vertical and horizontal
    /// <summary>
    /// Cell pitch including the gap: the parent's full size divided by the cell count. Marker and
    /// click math use this, not the layout cellSize.
    /// </summary>
    Vector2 _sectorSize;
    GUIGlobalMapDialog _parent;
    public bool _debug = false;
    /// <summary>
    /// World position of the last clicked sector, read by goToSelectedSector. It keeps its default
    /// until a click happens.
    /// </summary>
    public Vector3 _sectorWorldPos;

    public void init(GUIGlobalMapDialog parent)
    {
        _parent = parent;
        _totalSectorsX = Constants.BIG_MAP_SECTOR_TILES_PER_COL;
        _totalSectorsY = Constants.BIG_MAP_SECTOR_TILES_PER_ROW;
        _nodes = transform.Find("Grid").GetComponent<GridLayoutGroup>();
        generateSectorsImages();
    }

    private void generateSectorsImages()
    {
        int totalNumberOfSectors = _totalSectorsX;

        for (int i = 0; i < totalNumberOfSectors; ++i)
        {
            for (int j = 0; j < _totalSectorsY; ++j)
            {
                // The loop only creates X*Y tiles; the GridLayoutGroup decides where each one
                // lands.
                GUISector temp = (GUISector)Instantiate(_sectorPrefab);
                temp.transform.SetParent(_nodes.transform);
                // Scale is reset after reparenting so every tile keeps unit scale under the grid.
                temp.transform.localScale = Vector3.one;
                temp.init(this);
            }
        }

        // The size comes from the grid's parent rect, so that rect must already have its final
        // size when init runs.
        Vector2 fullSize = _nodes.transform.parent.GetComponent<RectTransform>().sizeDelta;
        _sectorSize = new Vector2(fullSize.x / _totalSectorsX, fullSize.y / _totalSectorsY);

        // Cell size excludes the gaps. For example, 37 cells across 740 px with spacing 5 lose
        // 36*5 = 180 px, giving cells of 560/37 ≈ 15.1 px, while _sectorSize.x stays 740/37 = 20
        // px.
        fullSize -= _spacing * new Vector2(_totalSectorsX - 1, _totalSectorsY - 1);
        _nodes.cellSize = new Vector2(fullSize.x / _totalSectorsX, fullSize.y / _totalSectorsY);
        _nodes.spacing = new Vector2(_spacing, _spacing);
    }

    private void setYouAreHereImage()
    {
        _youAreHereSignal.sizeDelta = _nodes.cellSize;
        Vector3 cameraPos = Camera.main.transform.position;
        // The camera's cell is computed twice: once in the sector grid and once in the finer map
        // grid.
        Point cellSelected = GridExtensions.worldSpaceToGridSpace(cameraPos, Constants.BIG_MAP_SECTOR_GRID_SPACE);

        Point cellPosInOriginalSpace = GridExtensions.worldSpaceToGridSpace(cameraPos, Constants.BIG_MAP_GRID_SPACE);
        // The remainder modulo 37, divided by 37, gives a fraction below 1 for non-negative
        // indices. For example, index 80 gives 80 % 37 = 6, and 6/37 ≈ 0.162.
        float dx = (cellPosInOriginalSpace.x % 37) / 37f;
        float dy = (cellPosInOriginalSpace.y % 37) / 37f;

        // setCenter is false, so the point is the cell's corner plus the fractional offset rather
        // than the cell's center.
        Vector3 gridPosCell = getGridPosByCell(new Vector2(cellSelected.x + dx, cellSelected.y + dy),false);
        // Subtracts half the marker size, scaled by lossyScale.x on both axes, so the marker sits
        // centered on the computed point.
        _youAreHereSignal.localPosition = gridPosCell - (Vector3)(_youAreHereSignal.sizeDelta * 0.5f * _youAreHereSignal.lossyScale.x);
    }

    private void setPosHomeImage()
    {
        _debug = true;
        // The home marker is half a cell in size.
        _homeImage.sizeDelta = _nodes.cellSize * 0.5f;

        Point cellSelected = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
        // The player's cell is stored in map-grid space and must be converted to the sector grid
        // before placement.
        cellSelected = GridExtensions.gridSpaceToGridSpace(cellSelected, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);

        Vector3 gridPosCell = getGridPosByCell(cellSelected);
        _homeImage.localPosition = gridPosCell - (Vector3)(_homeImage.sizeDelta * 0.5f * _homeImage.lossyScale.x);
    }

    public void updateData()
    {
        // Moves the selection marker far off-screen so it stays out of view until the next
        // clickInSector.
        _selectionPoint.position = Vector3.one * -50000;

        setPosHomeImage();

        setYouAreHereImage();
    }

    public void clickInSector()
    {
        // Offset of the mouse from this object's position. The floor divisions below treat that
        // position as the grid's bottom-left corner.
        Vector3 delta = Input.mousePosition - this.transform.position;

        // Converts pixels to a cell index by dividing by the pitch scaled by lossyScale. For
        // example, delta.x 45 with pitch 20 and scale 1 gives floor(2.25) = 2.
        int posX = Mathf.FloorToInt(delta.x / (_sectorSize.x * _selectionPoint.lossyScale.x));
        int posY = Mathf.FloorToInt(delta.y / (_sectorSize.y * _selectionPoint.lossyScale.y));

        Point cellSelected = new Point(posX, posY);
        Debug.Log("g" + cellSelected);

        Vector3 gridPosCell = getGridPosByCell(cellSelected);
        _selectionPoint.localPosition = gridPosCell;
        // Stored for goToSelectedSector, which moves the camera only when called.
        _sectorWorldPos = (Vector3)GridExtensions.gridSpaceToWorldSpace(cellSelected, Constants.BIG_MAP_SECTOR_GRID_SPACE);
    }

    public void goToSelectedSector()
    {
        Debug.Log("go to " + _sectorWorldPos);
        Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(_sectorWorldPos,1,0);
        _parent.hide();
    }

    private Vector3 getGridPosByCell(Point cellPos)
    {
        // The Point overload always centers the marker inside the cell.
        return getGridPosByCell(new Vector2((float)cellPos.x, cellPos.y));
    }

    private Vector3 getGridPosByCell(Vector2 cellPos, bool setCenter = true)
    {
        // Index times pitch, plus half a pitch when centered. Cell 2 with pitch 20 centered gives
        // 50; uncentered 2.5 also gives 50. Z is fixed at 1.
        float x = cellPos.x * _sectorSize.x + (setCenter ? _sectorSize.x * 0.5f : 0);
        float y = cellPos.y * _sectorSize.y + (setCenter ? _sectorSize.y * 0.5f : 0);

        Vector3 localPos = new Vector3(x, y, 1);
        return localPos;
    }
}
