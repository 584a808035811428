/*
 * Animates reward icons flying to a target. Each call loads a prefab, spawns one image per item
 * under the given parent, tweens its local position and scale with LeanTween, and destroys it once
 * its tweens end. Instance reuses a component found in the scene, or creates a host object on
 * first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class CEffectManager : MonoBehaviour
{
    private static CEffectManager g_Instance = null;
    public static CEffectManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = FindObjectOfType(typeof(CEffectManager)) as CEffectManager;

                if (g_Instance == null)
                {
                    g_Instance = new GameObject("Effect Manager").AddComponent<CEffectManager>();
                }
            }
            return g_Instance;
        }
    }

    /// <summary>
    /// Icons leave vecStartPos one after another, each delayed 0.05 s more than the last. For
    /// example, three items with fDelay 0 start at 0, 0.05 and 0.1 s and are destroyed at 0.5, 0.55
    /// and 0.6 s. A count of zero or less spawns nothing.
    /// </summary>
    public void ActionLinearEarnItem(string strImageName, Vector3 vecStartPos, Vector3 vecDestPos, int nEarnItemCount, Transform parent, float fDelay = 0f, float fScale = 1f)
    {
        while (nEarnItemCount > 0)
        {
            GameObject PlanCityItemImagePrefab = Resources.Load("Prefabs/PlanCityItemImage") as GameObject;
            GameObject PlanCityItemImage = Instantiate(PlanCityItemImagePrefab) as GameObject;

            PlanCityItemImage.GetComponent<Image>().sprite = Resources.Load(strImageName, typeof(Sprite)) as Sprite;
            // The image takes the loaded sprite's pixel size first, and fScale is then applied
            // through localScale.
            PlanCityItemImage.transform.GetComponent<Image>().SetNativeSize();
            nEarnItemCount--;

            PlanCityItemImage.transform.SetParent(parent);
            PlanCityItemImage.transform.localPosition = vecStartPos;
            PlanCityItemImage.transform.localScale = new Vector3(fScale, fScale, 1f);
            // The integer overload of Random.Range gives a whole-degree tilt from -90 up to 89.
            PlanCityItemImage.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(-90, 90)));
            PlanCityItemImage.SetActive(true);

            LTDescr tweener = LeanTween.moveLocal(PlanCityItemImage, vecDestPos, 0.5f);
            tweener.setEase(LeanTweenType.easeOutQuad);
            tweener.setDelay(fDelay);
            // The icon shrinks to half of fScale over the same half second as the move, so both
            // tweens finish together.
            tweener = LeanTween.scale(PlanCityItemImage, new Vector3(fScale * 0.5f, fScale * 0.5f, 1f), 0.5f);
            tweener.setEase(LeanTweenType.easeOutQuad);
            tweener.setDelay(fDelay);

            // The destroy time matches the delay plus the 0.5 s tween length, so the icon
            // disappears as it arrives.
            Destroy(PlanCityItemImage, fDelay + 0.5f);
            fDelay += 0.05f;
        }
    }

    /// <summary>
    /// Bursts icons from the parent's origin to random points in rcSpreadArea, then sends each to
    /// vecDestPos.
    /// </summary>
    public void ActionSpreadEarnItem(string strImageName, Vector3 vecDestPos, int nEarnItemCount, Transform parent, Rect rcSpreadArea , float fScale = 1f)
    {
        while (nEarnItemCount > 0)
        {
            GameObject PlanCityItemImagePrefab = Resources.Load("Prefabs/PlanCityItemImage") as GameObject;
            GameObject PlanCityItemImage = Instantiate(PlanCityItemImagePrefab) as GameObject;

            PlanCityItemImage.GetComponent<Image>().sprite = Resources.Load(strImageName, typeof(Sprite)) as Sprite;
            PlanCityItemImage.transform.GetComponent<Image>().SetNativeSize();
            nEarnItemCount--;

            PlanCityItemImage.transform.SetParent(parent);
            PlanCityItemImage.transform.localPosition = new Vector3(0f, 0f, 0f);
            PlanCityItemImage.transform.localScale = new Vector3(fScale, fScale, 1f);
            PlanCityItemImage.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(-90, 90)));
            PlanCityItemImage.SetActive(true);

            // The spread point is uniformly random within rcSpreadArea, in the parent's local
            // space.
            Vector3 vecRandomPos = new Vector3(Random.Range(rcSpreadArea.x, rcSpreadArea.x + rcSpreadArea.width), Random.Range(rcSpreadArea.y, rcSpreadArea.y + rcSpreadArea.height), 0f);
            // The burst starts immediately and lasts 0.4 to 0.6 s. The move to vecDestPos waits 1
            // to 2 s, so the icon rests at its spread point before flying off.
            LTDescr tweener = LeanTween.moveLocal(PlanCityItemImage, vecRandomPos, Random.Range(0.4f, 0.6f)).setEase(LeanTweenType.easeOutQuad);

            float fDelay = Random.Range(1f, 2f);
            tweener = LeanTween.moveLocal(PlanCityItemImage, vecDestPos, 0.5f);
            tweener.setEase(LeanTweenType.easeOutQuad);
            tweener.setDelay(fDelay);
            tweener = LeanTween.scale(PlanCityItemImage, new Vector3(fScale * 0.5f, fScale * 0.5f, 1f), 0.5f);
            tweener.setEase(LeanTweenType.easeOutQuad);
            tweener.setDelay(fDelay);

            Destroy(PlanCityItemImage, fDelay + 0.5f);
        }
    }
}
