/*
 * Scrolls the main texture of each listed object every frame, so the images drift without the
 * objects moving. A RestartGame event puts every offset back to zero. Disable and Enable flip a
 * flag that pauses or resumes scrolling and leaves the current offsets as they are.
 */
using UnityEngine;

[UserComponent("ПАРАМЕТРЫ СКРОЛЛЕРА БЭКА")]
[ComponentDescription(Name = "Area Object Logic (Texture Offset Move)")]
public class CAreaObjectLogic : ComponentBase
{
    [System.Serializable]
    public class ObjectData
    {
        public GameObject Obj;
        [UserProperty("Скорость скроллирования")]
        public float Speed;
    }

    [UserProperty("Объекты")]
    public ObjectData[] Objects;

    [UserProperty("Направление скроллирование по X и Y (0 - скроллирование по оси нет)")]
    public Vector2 Direction = new Vector2(0.0f, 1.0f);

    bool m_active = true;

    void Update()
    {
        if (m_active)
        {
            foreach (var data in Objects)
            {
                Vector2 offset = data.Obj.renderer.material.GetTextureOffset("_MainTex");

                // The offset per frame is Direction times Speed times frame time; e.g. Direction
                // (0,1), Speed 0.5 and a 0.02 s frame add 0.01 to y and nothing to x.
                offset.x += (Direction.x * data.Speed) * Time.deltaTime;
                offset.y += (Direction.y * data.Speed) * Time.deltaTime;

                data.Obj.renderer.material.SetTextureOffset("_MainTex", offset);
            }
        }
    }

    void Disable()
    {
        m_active = false;
    }

    void Enable()
    {
        m_active = true;
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        foreach (var data in Objects)
        {
            data.Obj.renderer.material.SetTextureOffset("_MainTex", Vector2.zero);
        }
    }
}
