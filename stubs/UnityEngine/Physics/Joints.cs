// Stand-in for the Unity engine's joints (Joint, FixedJoint, HingeJoint, SpringJoint, CharacterJoint, SoftJointLimit):
// their settings are kept; they do not constrain the bodies.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint { }

    public class SpringJoint : Joint
    {
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    public class CharacterJoint : Joint
    {
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }
}
