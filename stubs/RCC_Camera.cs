// Stand-in for the car-controller package's camera (RCC_Camera): it only follows the car it is given.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player;
    }

    void LateUpdate()
    {
        if (!playerCar) return;
        var car = playerCar.transform;
        transform.position = car.position + car.rotation * new Vector3(0, 3, -8);
        transform.LookAt(car);
    }
}
