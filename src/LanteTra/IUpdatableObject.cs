/*
 * Two update hooks, BeforeUpdate and AfterUpdate, each taking a float deltaTime.
 */
namespace LanteTra
{
    public interface IUpdatableObject
    {
        void BeforeUpdate(float deltaTime);
        void AfterUpdate(float deltaTime);
    }
}
