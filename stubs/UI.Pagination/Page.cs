// Stand-in for the PagedRect asset (UI.Pagination): plain replacement so the project's code runs outside Unity.
using UnityEngine;

namespace UI.Pagination
{
    public class Page : MonoBehaviour
    {
    }
}
