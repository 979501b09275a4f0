/*
 * Wraps Object.Instantiate in overloads that can override the new object's local scale, plus an
 * extension that passes setup arguments to the created object. The two chain, as in Create(prefab,
 * position, rotation).Set(args).
 */
using UnityEngine;

namespace Factory
{
    public static class GenericRuntimeFactory
    {
        public static GameObject Create(GameObject prefab,
            Vector3 position, Quaternion rotation,
            Vector3? scale = null)
        {
            GameObject go = Object.Instantiate(prefab, position, rotation);
            // A null scale keeps the prefab's own scale.
            if (scale is Vector3 s) go.transform.localScale = s;
            return go;
        }

        public static GameObject Create(GameObject prefab,
            Transform parentTransform,
            Vector3 position, Quaternion rotation,
            Vector3? scale = null)
        {
            // With a parent, the given scale is local, relative to that parent.
            GameObject go = Object.Instantiate(prefab, position, rotation, parentTransform);
            if (scale is Vector3 s) go.transform.localScale = s;
            return go;
        }

        public static GameObject Create(GameObject prefab, Transform parentTransform,
            Vector3? scale = null)
        {
            GameObject go = Object.Instantiate(prefab, parentTransform);
            if (scale is Vector3 s) go.transform.localScale = s;
            return go;
        }

        public static GameObject Create(GameObject prefab,
            Vector3? scale = null)
        {
            GameObject go = Object.Instantiate(prefab);
            if (scale is Vector3 s) go.transform.localScale = s;
            return go;
        }

        public static GameObject Set<TSetArguments>(this GameObject go, TSetArguments arguments)
        {
            // Objects without an IFactoryInstantiable<TSetArguments> component are left unchanged;
            // the object is returned either way so calls can chain.
            if (go.TryGetComponent<IFactoryInstantiable<TSetArguments>>(out var instantiable))
                instantiable.Set(arguments);
            return go;
        }
    }
}
