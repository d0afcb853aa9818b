/*
 * Tags a renderer with a surface material type and maps some of those types to the car's shared
 * materials.
 */
using UnityEngine;
using DB.Cars;

public class SurfaceParams : MonoBehaviour
{

    public enum MaterialType
    {
        car_paint = 1, car_glass = 2, car_interior = 3,
        black_solid = 100, black_plastic = 101,
        chrome_clean = 201,
        carbon_checkers = 301, carbon_cross = 302,
    }

    [SerializeField]
    public MaterialType materialType;

    /// <summary>
    /// Only black_solid, chrome_clean, carbon_checkers and carbon_cross are mapped; car_paint,
    /// car_glass, car_interior and black_plastic leave the renderer's sharedMaterial unchanged.
    /// Assigning sharedMaterial makes the renderer use the material Car.GetSharedMaterial returns
    /// instead of a per-renderer copy.
    /// </summary>
    public static void ApplaySharedMaterial(Renderer renderer, Car car, MaterialType materialType)
    {
        switch (materialType)
        {
            case MaterialType.black_solid:
                renderer.sharedMaterial = car.GetSharedMaterial(Car.SurfaceMaterialID.black);
                break;
            case MaterialType.chrome_clean:
                renderer.sharedMaterial = car.GetSharedMaterial(Car.SurfaceMaterialID.chrome_clean);
                break;
            case MaterialType.carbon_checkers:
                renderer.sharedMaterial = car.GetSharedMaterial(Car.SurfaceMaterialID.carbone_checkers);
                break;
            case MaterialType.carbon_cross:
                renderer.sharedMaterial = car.GetSharedMaterial(Car.SurfaceMaterialID.carbone_cross);
                break;
        }
    }
}
