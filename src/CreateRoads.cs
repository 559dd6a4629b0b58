using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a diagonal strip of overlapping UI road tiles under MainRoad from the editor context
/// menu, replacing any tiles already there.
/// </summary>
public class CreateRoads : MonoBehaviour
{
    public GameObject MainRoad;
    public Sprite[] Road_4_Lines;
    public Sprite[] Road_2_Lines;
    public Sprite[] Road_1_Lines;
    public int MainRoadCount = 50;

    public float Road_4_Lines_Width = 512f;
    public float Road_4_Lines_ReduceWidth = 198f;
    public float Road_4_Lines_Height = 331f;
    public float Road_4_Lines_ReduceHeight = -113.5f;

    [ContextMenu("Remove Childs")]
    void RemoveChilds()
    {
        // Walks backwards because DestroyImmediate removes the child at once, so a forward loop
        // would shift indices and skip every other child.
        for (int x = MainRoad.transform.childCount - 1; x >= 0; x--)
        {
            DestroyImmediate(MainRoad.transform.GetChild(x).gameObject);
        }
    }

    [ContextMenu("Create Main Road")]
    void CreateMainRoad()
    {
        // Clearing first means rerunning the menu replaces the road rather than stacking a second
        // copy.
        RemoveChilds();
        float previousX = 0;
        float previousY = 0;
        for (int rc = 0; rc < MainRoadCount; rc++)
        {
            GameObject RoadPart = new GameObject();
            RoadPart.transform.SetParent(MainRoad.transform);
            Vector3 localPos = RoadPart.transform.localPosition;
            localPos.z = 0;
            RoadPart.transform.localPosition = localPos;
            RoadPart.name = "RoadPart_" + rc;
            int randNo = Random.Range(0, 100);
            Sprite al_spr                               = Road_4_Lines[0];
            // randNo is 0–99: 96–99 gives the last sprite, 91–95 the second-last, 81–90 the
            // third-last, 71–80 the fourth-last, 51–70 the fifth-last, and 0–50 keeps index 0, so
            // Road_4_Lines needs at least five sprites.
            if (randNo > 95) { al_spr                   = Road_4_Lines[Road_4_Lines.Length - 1]; }

            else if (randNo > 90) { al_spr              = Road_4_Lines[Road_4_Lines.Length - 2]; }

            else if (randNo > 80) { al_spr              = Road_4_Lines[Road_4_Lines.Length - 3]; }

            else if (randNo > 70) { al_spr              = Road_4_Lines[Road_4_Lines.Length - 4]; }

            else if (randNo > 50) { al_spr              = Road_4_Lines[Road_4_Lines.Length - 5]; }

            Image RoadPartImage                         = RoadPart.AddComponent<Image>();
            RoadPartImage.sprite                        = al_spr;
            RectTransform RoadPartRectTransform         = RoadPart.GetComponent<RectTransform>();
            // Anchor and pivot at the top-right corner make anchoredPosition an offset from the
            // parent's top-right.
            RoadPartRectTransform.anchorMin             = new Vector2(1, 1);
            RoadPartRectTransform.anchorMax             = new Vector2(1, 1);
            RoadPartRectTransform.sizeDelta             = new Vector2(Road_4_Lines_Width, Road_4_Lines_Height);
            RoadPartRectTransform.pivot                 = new Vector2(1, 1);
            RoadPartRectTransform.localScale            = Vector3.one;
            float x = 0;
            float y = 0;
            // Each tile steps from the previous one, e.g. (0,0), then (-198,113.5), then
            // (-396,227), moving up-left and overlapping since 198 is less than the 512 width.
            if (rc != 0) { x = previousX - Road_4_Lines_ReduceWidth; }
            if (rc != 0) { y = previousY - Road_4_Lines_ReduceHeight; }
            RoadPartRectTransform.anchoredPosition      = new Vector2(x, y);
            previousX = RoadPartRectTransform.anchoredPosition.x;
            previousY = RoadPartRectTransform.anchoredPosition.y;
        }
    }
}
