// Stand-in for the ProCamera2D plugin: the camera's target list with its add and remove calls.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum PC2DAddOrRemoveCameraTarget { Add, Remove }

    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }

    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D instance;
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null) instance = (ProCamera2D)FindObjectOfType(typeof(ProCamera2D));
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, Vector2 targetOffset = default(Vector2))
        {
            CameraTarget target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform)
        {
            CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
        }
    }
}
