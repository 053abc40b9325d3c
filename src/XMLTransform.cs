 /*
  * Serializable snapshot of a Transform that Encode fills with world position, local scale and
  * world rotation as Euler angles.
  */
 using UnityEngine;


[System.Xml.Serialization.XmlRoot("XMLTransform")]
public class XMLTransform : DataForSerialize {

    //--------
    public Vector3 position;
    public Vector3 scale;
    public Vector3 rotation;
    
    public XMLTransform() {
    }

    // Create the serialized transform from an actual transform
    public void Encode(Transform trans) {
        position = trans.position;
        scale = trans.localScale;
        rotation = trans.rotation.eulerAngles;
    }
}
