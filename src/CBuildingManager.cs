using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's preview town: the buildings of the shown theme in a row and the selected
/// decorations laid out as their arrangement info says.
/// </summary>
public class CBuildingManager : MonoBehaviour
{
    // Cell pitch of the preview row, in world units; the decorations share its width.
    private const float CELL_SIZE = 1.7f;
    private const int CELL_COUNT = 6;

    private List<GameObject> m_listBuilding = new List<GameObject>();
    private Dictionary<int, List<GameObject>> m_dicDecoration = new Dictionary<int, List<GameObject>>();

    public void ConstructBuilding(int nBuildingType, int nBuildingId, AXIS axis, int nSkinId)
    {
        string strImage = string.Format("Building/img_building_{0:D2}_{1:D2}", nBuildingType, nBuildingId);
        GameObject objBuilding = CreateSprite(string.Format("Building {0}", nBuildingId), CSkinManager.Instance.GetSkinImagePath("", strImage, nSkinId));
        objBuilding.transform.localPosition = GetCellPosition(axis.X, axis.Y);
        m_listBuilding.Add(objBuilding);
    }

    public void DestructBuildingAll()
    {
        foreach (GameObject objBuilding in m_listBuilding)
        {
            Destroy(objBuilding);
        }
        m_listBuilding.Clear();
    }

    public void ConstructDecoration(int nDecoId)
    {
        DestructDecoration(nDecoId);

        DecorationInfo info = CDecorationManager.Instance.GetDecorationInfo(nDecoId);
        DecorationArrangementInfo arrangement = info.arrangementInfo;
        float fLeft = GetCellPosition(0, 0).x - CELL_SIZE / 2f;
        float fWidth = CELL_SIZE * CELL_COUNT;

        List<float> listX = new List<float>();
        if (arrangement.type == DecorationArrangementInfo.ArrangementType.RegularInterval)
        {
            // Every fInterval along the row; a count of -1 fills the whole row.
            for (float fX = fLeft + arrangement.fInterval / 2f; fX < fLeft + fWidth; fX += arrangement.fInterval)
            {
                if (arrangement.nCount >= 0 && listX.Count >= arrangement.nCount)
                    break;
                listX.Add(fX);
            }
        }
        else
        {
            for (int i = 0; i < arrangement.nCount; i++)
            {
                listX.Add(Random.Range(fLeft, fLeft + fWidth));
            }
        }

        List<GameObject> listDeco = new List<GameObject>();
        foreach (float fX in listX)
        {
            GameObject objDeco = CreateSprite(string.Format("Decoration {0}", nDecoId), info.strImgPath);
            objDeco.transform.localPosition = new Vector3(fX, -CELL_SIZE / 2f, 0f);
            listDeco.Add(objDeco);
        }
        m_dicDecoration[nDecoId] = listDeco;
    }

    public void DestructDecoration(int nDecoId)
    {
        List<GameObject> listDeco;
        if (!m_dicDecoration.TryGetValue(nDecoId, out listDeco))
            return;

        foreach (GameObject objDeco in listDeco)
        {
            Destroy(objDeco);
        }
        m_dicDecoration.Remove(nDecoId);
    }

    private GameObject CreateSprite(string strName, string strImage)
    {
        GameObject obj = new GameObject(strName);
        obj.transform.SetParent(transform, false);
        obj.AddComponent<SpriteRenderer>().sprite = Resources.Load(strImage, typeof(Sprite)) as Sprite;
        return obj;
    }

    private Vector3 GetCellPosition(int nX, int nY)
    {
        return new Vector3((nX - (CELL_COUNT - 1) / 2f) * CELL_SIZE, nY * CELL_SIZE, 0f);
    }
}
