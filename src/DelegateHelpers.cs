/*
 * Holds a static method with an empty body that takes a MinotiaViewController.
 */
using UnityEngine;
using Minotia.Controller;

public class DelegateHelpers : MonoBehaviour
{

    public static void __EmptyViewChangeHandler(MinotiaViewController viewController)
    {

    }
}
