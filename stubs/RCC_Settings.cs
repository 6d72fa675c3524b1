// Stand-in for the car controller's settings (RCC_Settings): only the mobile controller that the game chooses.
public class RCC_Settings
{
    static RCC_Settings instance;
    public static RCC_Settings Instance => instance ??= new RCC_Settings();

    public MobileController mobileController;

    public enum MobileController { TouchScreen, Gyro, SteeringWheel }
}
