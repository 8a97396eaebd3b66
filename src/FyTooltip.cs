/// <summary>
/// Collects editor tooltip texts as compile-time string constants, grouped by input, endcap, notch,
/// dampening, path and event settings. Because they are const, other assemblies embed the values
/// when compiled and only see edits after a rebuild.
/// </summary>
public static class FyTooltip
{
    /// <summary>
    /// A blank line ('\n\n') separates the summary from each upper-case option (SCREEN, COLLISION,
    /// PROJECTION), so each shows as its own paragraph; the other multi-option tooltips follow the
    /// same layout.
    /// </summary>
    public const string INPUT_CALCULATION_SPACE = "This determines how to calculate the offsets, given the user input.\n\nSCREEN: Offsets will be calculated by determining the 'pixel' movement across the screen.\n\nCOLLISION: Offsets will be relative to the collision point on the interaction colliders.\n\nPROJECTION: Offsets will be determined by the angle difference of the ray emitting outward from the camera.";
    public const string INPUT_SCALAR = "The scalars can be used to adjust the 'amount' of input from the calculation behavior above.";
    /// <summary>
    /// Describes how far the value must move before this interaction wins over the other candidate
    /// interactions competing for control.
    /// </summary>
    public const string INPUT_ACCEPT_THRESHOLD = "This is the amount you will need to adjust the value before it becomes the accepted interaction in the stack of possible interactions that could take control.";
    /// <summary>
    /// Names four endcap modes: CLAMP, REFLECT, WRAP and SPRING. Only REFLECT and SPRING depend on
    /// tension, which ENDCAP_PARAMETERS explains.
    /// </summary>
    public const string ENDCAP_BEHAVIOR = "This determines the calculations that get used when the value reaches the min and max endcap settings.\n\nCLAMP: The value will abruptly stop, not allowing you to go past the endcap at all.\n\nREFLECT: Similar to CLAMP, except if the value has velocity when reaching the endcap, it will 'bounce' off based on the tension scalar.\n\nWRAP: When going beyond an endcap, it will wrap back around to the other without stopping.\n\nSPRING: Allows you to pull outside of the endcaps a bit (or be caried out by velocity), based on the tension and correction amounts.";
    /// <summary>
    /// Tension affects only REFLECT and SPRING. Correction pulls a notched or out-of-range value
    /// back toward its target.
    /// </summary>
    public const string ENDCAP_PARAMETERS = "The tension is used in the REFLECT and SPRING endcap behaviors, to determine the amount of reflection or slack which is allowed.\n\nThe correction is used when the value is notched, or is already outside the endcaps, and will pull the value toward the target.";
    public const string ENDCAPS = "The minimum and maximum which the value can reach.";
    /// <summary>
    /// Notches split the min-to-max range into segments, and the value settles on a segment
    /// endpoint.
    /// </summary>
    public const string NOTCH_COUNT = "Allows you to create segments within the endcaps. The value will auto-correct to one of the appropriate endpoints of the segements.";
    public const string NOTCH_TRANSITION = "A custom curve which can be used when dragging the value across the notch segments, if you want to have some 'fake' tension between the steps.";
    /// <summary>
    /// Describes three dampening modes: LINEAR slows at a constant rate, SCALAR slows more at high
    /// speed, and TIMED always reaches zero within a set time.
    /// </summary>
    public const string DAMPEN_BEHAVIOR = "When the object is rotated and released with velocity, this will determine the calculation which is used when slowing the object back down to zero.\n\nLINEAR: A constant deceleration of the velocity.\n\nSCALAR: The velocity will decelerate faster as high speeds and slower at low speeds.\n\nTIMED: The velocity will always go to zero within the specified time, no matter the speed.";
    public const string DAMPEN_AMOUNT = "The amount which is relative to the dampening behavior.";
    /// <summary>
    /// The network is optional. PATH_START_PATH must belong to the network when one is used, or it
    /// can serve alone as the single path.
    /// </summary>
    public const string PATH_NETWORK = "The network of paths which we want to contrain movement to. This parameter is not necessary if you only need one path.";
    public const string PATH_START_PATH = "The path which the transform will start on. This path must exist within the path network, if the path network is used. Otherwise, it can be used by itself as the only path to move along.";
    public const string PATH_START_LOCATION = "The location along the starting path in which the transform will start.";
    /// <summary>
    /// The four facing modes are NONE, TANGENT, MOVEMENT and OBJECT. Only OBJECT uses the transform
    /// given by PATH_FACING_OBJECT.
    /// </summary>
    public const string PATH_FACING_METHOD = "This will determine how the tranform orients itself while on the path.\n\nNONE: The transform will not rotate, and will only adjust its position along the path.\n\nTANGENT: The transform will always be rotated to face along the tangent line at the current path location.\n\nMOVEMENT: The transform will rotate to face the direction of movement (positive of negative tangent).\n\nOBJECT: The transform will always face toward another object position, specified in another property.";
    public const string PATH_FACING_OBJECT = "The object transform to look toward, if the OBJECT facing method is selected.";
    /// <summary>
    /// Speed is measured in units per second along the path.
    /// </summary>
    public const string PATH_SPEED = "Speed in which the transform will move along the path, in units per second.";
    /// <summary>
    /// The event tooltips cover grab, release, coming to rest, being accepted in the stack, and
    /// completion.
    /// </summary>
    public const string EVENT_GRABBED = "Invoked when the user first grabs the object.";
    public const string EVENT_RELEASED = "Invoked when the user releases the object.";
    public const string EVENT_STOPPED = "Invoked when the object comes to a complete rest (from interolated movement).";
    public const string EVENT_ACCEPTED = "Invoked when the interaction becomes the accepted one in the stack.";
    public const string EVENT_COMPLETE = "Invoked when the interaction has been completed.";
}
