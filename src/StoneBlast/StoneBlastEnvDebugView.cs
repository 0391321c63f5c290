/*
 * Lets a developer tune the main camera, the directional light and the current level theme's fog
 * colour and background material at run time through UI sliders and text fields. Awake finds the
 * camera and light by scene name, then Start fills every control from the live values. The public
 * handlers are bound to the controls; each pushes the edited value back onto the scene object or
 * theme data and refreshes its label. Any single slider change rebuilds its vector from all three
 * sliders, so together they always describe the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StoneBlast
{
    public class StoneBlastEnvDebugView : MonoBehaviour
    {
        /// <summary>
        /// Replaced in Awake by the component on the scene object named "Main Camera", whatever the
        /// inspector held.
        /// </summary>
        public Camera mainCamera;

        /// <summary>
        /// Replaced in Awake by the component on the scene object named "Directional Light"; every
        /// light handler reads and writes it.
        /// </summary>
        public Light light;

        public Text cameraPositionText;
        public Slider cameraPositionXSilder;
        public Slider cameraPositionYSilder;
        public Slider cameraPositionZSilder;

        public Text cameraRotationText;
        public Slider cameraRotationXSilder;
        public Slider cameraRotationYSilder;
        public Slider cameraRotationZSilder;

        public Text cameraFieldText;
        public Slider cameraFieldSilder;

        public Text lightDirectionText;
        public Slider lightDirectionXSilder;
        public Slider lightDirectionYSilder;
        public Slider lightDirectionZSilder;

        /// <summary>
        /// Last accepted light colour, kept so that unparsable input can fall back to it; bgColor1
        /// plays the same role for the theme's fog colour.
        /// </summary>
        Color lightColor;
        public Text lightColorText;
        public InputField lightColorInput;

        public Text lightIntensityText;
        public Slider lightIntensitySilder;

        Color bgColor1;
        public Text bgColor1Text;
        public InputField bgColor1Input;

        string bgmat;
        public InputField bgmatInput;

        /// <summary>
        /// Awake runs before Start, so both references are set before the init methods read them;
        /// if either object is missing, GetComponent is called on null and throws.
        /// </summary>
        void Awake()
        {
            mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
            light = GameObject.Find("Directional Light").GetComponent<Light>();
        }

        void Start()
        {
            initCameraData();
            initLightData();
            initBGData();
        }

        private void initCameraData()
        {
            cameraPositionText.text = "Camera Position " + mainCamera.transform.localPosition.ToString();
            // Setting a slider value fires its change event, which rebuilds the vector from all
            // three sliders and moves the camera, so the sliders are set from a copy taken first.
            Vector3 position = mainCamera.transform.localPosition;
            // A slider clamps an assigned value to its range, and the handler then writes that
            // clamped value back, so a camera outside the range is moved into it: an x of 12 on a
            // slider limited to 10 leaves the camera at x = 10.
            cameraPositionXSilder.value = position.x;
            cameraPositionYSilder.value = position.y;
            cameraPositionZSilder.value = position.z;

            cameraRotationText.text = "Camera Rotation " + mainCamera.transform.localEulerAngles.ToString();
            // localEulerAngles comes back between 0 and 360, so a tilt of -10 degrees fills the
            // slider with 350.
            Vector3 rotation = mainCamera.transform.localEulerAngles;
            cameraRotationXSilder.value = rotation.x;
            cameraRotationYSilder.value = rotation.y;
            cameraRotationZSilder.value = rotation.z;

            // The slider's handler writes the label first, and the next line then sets the same
            // text from the camera itself.
            cameraFieldSilder.value = mainCamera.fieldOfView;
            cameraFieldText.text = "Camera Field " + mainCamera.fieldOfView.ToString();
        }

        private void updateCameraPosition()
        {
            // Reads all three sliders rather than the one that changed, which is why the X, Y and
            // Z handlers can share this method.
            Vector3 pos = new Vector3(cameraPositionXSilder.value, cameraPositionYSilder.value, cameraPositionZSilder.value);
            cameraPositionText.text = "Camera Position " + pos.ToString();
            mainCamera.transform.localPosition = pos;
        }

        private void updateCameraRotation()
        {
            Vector3 rot = new Vector3(cameraRotationXSilder.value, cameraRotationYSilder.value, cameraRotationZSilder.value);
            cameraRotationText.text = "Camera Rotation " + rot.ToString();
            mainCamera.transform.localEulerAngles = rot;
        }

        private void updateCameraField()
        {
            cameraFieldText.text = "Camera Field " + cameraFieldSilder.value.ToString();
            mainCamera.fieldOfView = cameraFieldSilder.value;
        }

        /// <summary>
        /// The float argument is the new slider value and goes unused here and in the other slider
        /// handlers, which read the value back from the sliders.
        /// </summary>
        public void onCameraPositionXChanged(float x)
        {
            updateCameraPosition();
        }
        public void onCameraPositionYChange(float y)
        {
            updateCameraPosition();
        }
        public void onCameraPositionZChange(float z)
        {
            updateCameraPosition();
        }

        public void onCameraRotationXChanged(float x)
        {
            updateCameraRotation();
        }
        public void onCameraRotationYChanged(float y)
        {
            updateCameraRotation();
        }
        public void onCameraRotationZChanged(float z)
        {
            updateCameraRotation();
        }

        public void onCameraFieldChanged(float field)
        {
            updateCameraField();
        }

        private void initLightData()
        {
            lightDirectionText.text = "Light Direction " + light.transform.localEulerAngles.ToString();
            // Same seeding as the camera: each assignment triggers the rotation handler, so the
            // angles are copied first.
            Vector3 direction = light.transform.localEulerAngles;
            lightDirectionXSilder.value = direction.x;
            lightDirectionYSilder.value = direction.y;
            lightDirectionZSilder.value = direction.z;

            // The light colour has no slider; it shows as the label's tint and as an RGBA hex
            // string in the input field.
            lightColor = light.color;
            lightColorText.color = lightColor;
            lightColorInput.text = ColorUtility.ToHtmlStringRGBA(lightColor);

            lightIntensitySilder.value = light.intensity;
            lightIntensityText.text = "light intensity " + light.intensity.ToString();
        }

        private void updateLightRotation()
        {
            Vector3 rot = new Vector3(lightDirectionXSilder.value, lightDirectionYSilder.value, lightDirectionZSilder.value);
            lightDirectionText.text = "Light Direction " + rot.ToString();
            light.transform.localEulerAngles = rot;
        }

        private void updateLightColor()
        {
            // Applies the cached colour, so onLightColorEditEnd must store the new value in
            // lightColor before calling this.
            light.color = lightColor;
            lightColorText.color = lightColor;
        }

        private void updateLightIntensity()
        {
            light.intensity = lightIntensitySilder.value;
            lightIntensityText.text = "light intensity " + lightIntensitySilder.value.ToString();
        }

        public void onLightDirectionSliderXChanged(float x)
        {
            updateLightRotation();
        }

        public void onLightDirectionSliderYChanged(float y)
        {
            updateLightRotation();
        }

        public void onLightDirectionSliderZChanged(float z)
        {
            updateLightRotation();
        }

        public void onLightColorEditEnd()
        {
            Color lightColor;
            // Unparsable text keeps the old colour.
            if (!ColorUtility.TryParseHtmlString(lightColorInput.text, out lightColor))
                lightColor = this.lightColor;
            this.lightColor = lightColor;

            updateLightColor();
        }

        public void onLightIntersitySliderChanged(float value)
        {
            updateLightIntensity();
        }

        private void initBGData()
        {
            // Reads the theme of the level build data currently held by StoneBlastGameManager; the
            // edit handlers below write into that same theme object.
            bgColor1 = Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.Theme.FogColor;
            bgColor1Text.color = bgColor1;
            bgColor1Input.text = ColorUtility.ToHtmlStringRGBA(bgColor1);

            bgmat = Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.Theme.BackgroundMaterial;
            bgmatInput.text = bgmat;
        }

        public void onBGColor1EditEnd()
        {
            Color bgColor1;
            // As with the light colour, unparsable text keeps the old fog colour.
            if (!ColorUtility.TryParseHtmlString(bgColor1Input.text, out bgColor1))
                bgColor1 = this.bgColor1;
            // Only the stored theme value and the label tint change here; nothing in this class
            // applies the fog colour to the scene.
            this.bgColor1 = bgColor1;
            this.bgColor1Text.color = this.bgColor1;
            Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.Theme.FogColor = this.bgColor1;
        }

        /// <summary>
        /// The material name goes into the theme before it is loaded; the loaded material then goes
        /// onto the renderer of the object named "ground_plane".
        /// </summary>
        public void onBGColor2EditEnd()
        {
            bgmat = bgmatInput.text;
            Singleton<StoneBlastGameManager>.Instance.CurrentLevelBuildData.Theme.BackgroundMaterial = bgmat;

            Material mat = StoneBlastGameResourceLoader.LoadMaterial(bgmat);
            MeshRenderer ground_plane = GameObject.Find("ground_plane").GetComponent<MeshRenderer>();
            ground_plane.material = mat;
        }

        public void onClose()
        {
            WindowManagerV2.CloseView(Layer.STONE_BLAST_WIN);
        }
    }
}
