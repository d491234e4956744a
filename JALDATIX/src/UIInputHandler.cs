/*
 * Component exposing one public InputState field, inputHanlder.
 */
using static InputSystem;
using System.Security.Cryptography;
using UnityEngine;

public class UIInputHandler : MonoBehaviour
{
    public InputState inputHanlder;
}
