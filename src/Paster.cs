/*
 * A draggable sticker that stamps its texture onto the car's paint area when released while
 * touching an object named "CarBody". If it is released anywhere else, it tweens back to its start
 * position. The trigger callbacks keep m_CanPaster in step with that contact.
 */
using UnityEngine;

public class Paster : DragObject
{
    public Texture2D _Texture;
    private MS_Builder m_MgrScene;
    private Vector3 m_StartPos;
    private SpriteRenderer m_Sprite;
    private bool m_CanPaster;

    void Start()
    {
        // The cast yields null if the current scene manager is not MS_Builder.
        m_MgrScene = App.MgrScene as MS_Builder;
        m_StartPos = m_Transform.localPosition;
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    protected override void OnPress(bool isDown)
    {
        if (isDown)
        {
            App.MgrAudio.MultPlay("sticker_pulloff");
            // The sorting order goes up by 10 while the sticker is held, and each release path
            // takes the 10 off again after its tweens.
            m_Sprite.sortingOrder += 10;
            TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        }
        else
        {
            if (m_CanPaster)
            {
                App.MgrTool.TweenPress(gameObject, 0.2f, 1.2f);
                // The stamp happens 0.2 s after the press tween, at the sticker's world position,
                // using this sticker's texture.
                App.MgrTool.YieldMethod(0.2f, () =>
                {
                    App.MgrAudio.MultPlay("sticker_pullup");
                    m_MgrScene._AreaPaint.UsePaster(_Texture);
                    m_MgrScene._AreaPaint.Paster(m_Transform.position);
                    m_MgrScene._CarModel.BindingAction();
                });
                // At 0.25 s the sticker snaps back to its start at zero scale and grows to 0.7
                // scale.
                App.MgrTool.YieldMethod(0.25f, () =>
                {
                    m_Transform.localPosition = m_StartPos;
                    m_Transform.localScale = Vector3.zero;
                    TweenScale.Begin(gameObject, 0.2f, Vector3.one * 0.7f);
                    m_Sprite.sortingOrder -= 10;
                });
            }
            else
            {
                TweenPosition.Begin(gameObject, 0.3f, m_StartPos);
                TweenScale.Begin(gameObject, 0.3f, Vector3.one * 0.7f);
                App.MgrTool.YieldMethod(0.3f, () =>
                {
                    m_Sprite.sortingOrder -= 10;
                });
            }
        }
        // The base handler runs after the sticker's own press handling, on both press and release.
        base.OnPress(isDown);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name == "CarBody")
        {
            m_CanPaster = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.name == "CarBody")
        {
            m_CanPaster = false;
        }
    }
}
