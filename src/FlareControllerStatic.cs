using UnityEngine;
using LanteTra.UI;
using Screen = LanteTra.UI.Screen;

/// <summary>
/// Контролирует размер вспышки (BlendFlare) в зависмости от её
/// положения относительно камеры и положение камеры. 
/// Позволяет гибко настроить параметры вспышки.
/// 
/// </summary>
[RequireComponent(typeof(LensFlare))]
public class FlareControllerStatic : MonoBehaviour
{
    LensFlare flare;
    /// <summary>
    /// Настройка яркости, в зависимости от того на каком растояние находится вспышка от камеры
    /// </summary>
    public AnimationCurve rangeFallof;
    /// <summary>
    /// Настройка яркости вспышки, в зависписмости от её угла к камере. По вертикальной оси
    /// </summary>
    public AnimationCurve angleFallofVertical;
    /// <summary>
    /// Настройка яркости вспышки, в зависписмости от её угла к камере. По горизонтальной оси.
    /// </summary>
    public AnimationCurve angleFallofHorizontal;

    public bool dinamycPosition;
    /// <summary>
    /// Положение вспышки (LensFlare)
    /// </summary>
    Vector3 position;
    /// <summary>
    /// Вектор напрвления
    /// </summary>
    Vector3 forward;
    /// <summary>
    /// верхний вектор сферы вспышки 
    /// </summary>
    Vector3 up;
    /// <summary>
    /// Правый вектор сферы вспышки
    /// </summary>
    Vector3 right;

    Transform trans;

    /// <summary>
    /// The axes are cached once here and follow the transform later only when dinamycPosition is
    /// set.
    /// </summary>
    void Start()
    {
        flare = GetComponent<LensFlare>();

        trans = transform;

        position = trans.position;
        forward = trans.forward;
        up = trans.up;
        right = trans.right;
        // Defaults apply only to unset curves: full brightness at distance 0 fading to 0 at 20
        // units, and angle curves falling to 0 at a dot of ±0.45.
        if (rangeFallof == null) 
            rangeFallof = new AnimationCurve(new Keyframe(0, 1), new Keyframe(20, 0));

        if (angleFallofVertical == null)
            angleFallofVertical = new AnimationCurve(new Keyframe(-0.45f, 0), new Keyframe(0, 1), new Keyframe(0.45f, 0));

        if (angleFallofHorizontal == null)
            angleFallofHorizontal = new AnimationCurve(new Keyframe(-0.45f, 0), new Keyframe(0, 1), new Keyframe(0.45f, 0));
    }

    void Update()
    {

        position = trans.position;
        //Вектор между вспышкой (Embler) и камерой
        Vector3 dirNotNormalize = MainGameCamera.active.position - position;
        // If the camera sits exactly on the flare this is a zero vector, so all dots are 0 and the
        // default curves give brightness 1.
        Vector3 dir = dirNotNormalize.normalized;

        float brightness = 1.0f;

        if (dinamycPosition)
        {
            forward = trans.forward;
            up = trans.up;
            right = trans.right;
        }
        //Рассчитывает угол между векторами вспышки и камеры по горизонтали
        float rightAngle = Vector3.Dot(dir, right);
        //Если вспышка позади камеры, то угол положения интерполируется так, чтоб получились значения больше +-1. 
        //Это нужето для того, чтоб графики рекции на угол и графики реакции на позицию как таковую работали отдельно
        if (Vector3.Dot(forward, dirNotNormalize) < 0)
        {
            // Remaps the back side past ±1, e.g. 0.3 becomes 1.7 and -0.3 becomes -1.7, where the
            // default horizontal curve is already 0.
            if (rightAngle < 0)
            {
               rightAngle = -2 - rightAngle;
            }
            else
            {
                rightAngle = 2 - rightAngle;
            }
           
        }
        // The dot of the raw vector with its own direction is the distance; e.g. 10 units
        // evaluates the default curve to 0.5.
        brightness *= rangeFallof.Evaluate(Vector3.Dot(dirNotNormalize, dir));
        //Рассчитывает угол между векторами вспышки и камеры по вертикали
        brightness *= angleFallofVertical.Evaluate(Vector3.Dot(dir, up));
        // The three factors multiply, so any curve at 0 hides the flare completely.
        brightness *= angleFallofHorizontal.Evaluate(rightAngle);
        
        flare.brightness = brightness;
    }
}
