// Stand-in for the Prime31 social plugins: the listener components the game adds beside the
// managers. They have nothing to do here.
using UnityEngine;

public class FacebookEventListener : MonoBehaviour
{
}

public class TwitterEventListener : MonoBehaviour
{
}
