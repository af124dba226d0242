using UnityEngine;

/// <summary>
/// A customer's photo in the customer book: the dialog (CustomerBookDialog.GetPhotoObject) finds it
/// by its object's name, the customer's CUSTOMER_ID, and the tutorial points at it.
/// </summary>
public class CustomerBookDialogPhotoObject : MonoBehaviour
{
}
