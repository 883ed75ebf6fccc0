/*
 * Moves a CharacterController from input map callbacks. The movement, sprint, jump and reset
 * events only record state or act at once, and FixedUpdate turns the stored input into a smoothed
 * horizontal velocity plus gravity and moves the controller. Speed comes from GetPawnState, which
 * picks idle, walking or sprint from the input, ground contact and the sprint flag.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{

    private InputSystemMap inputMap;
    private CharacterController characterController;
    /// <summary>
    /// rawInputValue holds the latest vector from the movement callback. rawSpeed is the smoothed
    /// horizontal velocity, with x for world X and y for world Z.
    /// </summary>
    private Vector2 rawInputValue = new Vector2(0f, 0f);

    private Vector2 rawSpeed = new Vector2(0f, 0f);


    private float gravity = -9.3f;
    private float verticalVelocity = -1f;

    // player moment variables 
    
    private float jumpHeight = 1.8f;
    private float sprintSpeed = 8f;
    private float walkSpeed = 5f;

    bool sprinting = false;
    
    private Vector3 pawnDirVelocity = Vector3.zero;
    private Vector3 pawnVelocity = Vector3.zero;

    public Transform groundDetector;
    public float groundMinDistance;

    private void OnEnable()
    {
        inputMap.Enable();
    }
    private void OnDisable()
    {
        inputMap.Disable();
    }

    private void Awake()
    {
         inputMap = new InputSystemMap();
         inputMap.Axis.Movement.performed += context => rawInputValue = context.ReadValue<Vector2>();  
         inputMap.Action.Sprint.started += context => sprinting = true ;
         inputMap.Action.Sprint.canceled += context => sprinting = false;
         inputMap.Action.Jump.performed += context => Jump();
         inputMap.Action.reset.performed += context => resetPos();


    }
    private void Start()
    {
        characterController = GetComponent<CharacterController>();
    }
    
    private void resetPos()
    {
        // The controller is disabled while the position is set, because an enabled
        // CharacterController can override a direct transform change.
        characterController.enabled = false;
        transform.position = new Vector3(-4.28f, 8.16f, -9.99f);
        characterController.enabled = true;
    }
    private bool IsGrounded()
    {
        return characterController.isGrounded;
    }

    private bool HasInput()
    {

        if (rawInputValue != Vector2.zero)
        {
         
            return true;
        }
        else
        {
            return false;
        }


    }

    

    private void UpdateRawSpeed()
    {
     

        // The input is turned into a world direction along the object's right and forward axes and
        // normalised, so diagonal input (1, 1) moves no faster than straight input.
        var DirMovement = (transform.right * rawInputValue.x + transform.forward * rawInputValue.y)
                   .normalized * GetPawnSpeed();

                    

        // A target speed of 0 uses rate 12 and any other speed uses 4; lerpToValue updates
        // rawSpeed through ref.
        var LerpSpeed = GetPawnSpeed() == 0f ? 12 : 4;



        UUtility.lerpToValue(DirMovement.x, LerpSpeed, ref rawSpeed.x);
        UUtility.lerpToValue(DirMovement.z, LerpSpeed, ref rawSpeed.y);

    }

    private void Jump()
    {

        if (IsGrounded())
        {
            // sqrt(2·g·h) is the launch speed that peaks at jumpHeight: with 1.8 and gravity -9.3,
            // it is sqrt(33.48), about 5.79.
            verticalVelocity = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }
        
        
    }

    private void FixedUpdate()
    {
       
        UpdateRawSpeed();

        if (rawSpeed != Vector2.zero)
        {
             pawnDirVelocity = new Vector3(
            rawSpeed.x,
            0f,
            rawSpeed.y);
        }
        else if (pawnDirVelocity != Vector3.zero)
        {
            pawnDirVelocity = Vector3.zero;
        }

        // In the air, gravity builds up in verticalVelocity each step. On the ground, it eases
        // back toward -1, keeping a small downward push in each Move; inside FixedUpdate,
        // Time.deltaTime gives the fixed step.
        if (!IsGrounded())
        {
            verticalVelocity += gravity * Time.deltaTime;
           

        }
        else
        {
            
            UUtility.lerpToValue(-1f, 2.3f, ref verticalVelocity);
        }

         pawnVelocity =  new Vector3(
              pawnDirVelocity.x,pawnDirVelocity.y + verticalVelocity, pawnDirVelocity.z);

        characterController.Move(pawnVelocity * Time.deltaTime);
   
    }

    public int GetPawnState()
    {
        int State;
        if (HasInput())
        {
            // Sprint needs ground contact, so holding sprint in the air yields Walking and speed
            // drops to walkSpeed mid-jump.
            if(IsGrounded() && sprinting == true) {
               
                State = (int)PawnState.Sprint;
            }
            else
            {
                State = (int)PawnState.Walking;
            }
        }
        else
        {
            State = (int)PawnState.Idle;
        }
        return State;
        
    }

    private float GetPawnSpeed()
    {
        switch ( GetPawnState())
        {
            case (int)PawnState.Walking:
                return walkSpeed;
            case (int)PawnState.Sprint:
                return sprintSpeed;
            

        }
        
        return 0;
    }




 
}
