/*
 * Toggles a Light on the same object with each flashlight press while the player is not in vehicle
 * state. Entering vehicle state forces it off, so it never stays lit in the vehicle.
 */
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;

public class FlashLight : MonoBehaviour
{
   public BoolVariable isFlashLightButtonPressed;
   public FSMVariable playerState;

   private Light flashLight;
   void Awake()
   {
      flashLight = GetComponent<Light>();
      // Starts off, so the first press turns it on.
      flashLight.enabled=false;
   }

   private void OnEnable()
   {
      isFlashLightButtonPressed.OnValueChanged += IsFlashLightButtonPressedOnOnValueChanged;
      playerState.OnValueChanged += PlayerStateOnOnValueChanged;
   }

   private void OnDisable()
   {
      isFlashLightButtonPressed.OnValueChanged -= IsFlashLightButtonPressedOnOnValueChanged;
      playerState.OnValueChanged -= PlayerStateOnOnValueChanged;
   }

   private void PlayerStateOnOnValueChanged(State state)
   {
      if (state == State.vehicle)
      {
         flashLight.enabled=false;
      }
   }

   private void IsFlashLightButtonPressedOnOnValueChanged(bool isPressed)
   {
      if (isPressed&&playerState.Value!= State.vehicle)
      {
         flashLight.enabled = !flashLight.enabled;
      }
   }
}
