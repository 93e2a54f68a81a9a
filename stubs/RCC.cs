// A small replacement of the car-controller asset (RCC_*), which no registry serves: only the
// members the game calls. It keeps the car's state; it does not drive the car.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool NGear;
    public bool canControl = true;

    void Awake()
    {
        RCC_SceneManager.Instance.activePlayerVehicle = this;
    }

    public void SetCanControl(bool canControl)
    {
        this.canControl = canControl;
    }
}

public class RCC_SceneManager
{
    public static readonly RCC_SceneManager Instance = new RCC_SceneManager();
    public RCC_CarControllerV3 activePlayerVehicle;
}

public class RCC_Settings
{
    public static readonly RCC_Settings Instance = new RCC_Settings();
    public enum MobileController { TouchScreen, SteeringWheel, Gyro }
    public MobileController mobileController;
}
