/*
 * Applies one of several screen-space antialiasing shaders to the camera's rendered image. Each
 * frame OnRenderImage calls CheckResources, which rechecks platform support and builds or reuses
 * one material per assigned shader through CreateMaterial. It then blits the source through the
 * material chosen by mode, or copies the image unchanged when that material is missing. Every
 * material built here is recorded in createdMaterials and destroyed with the component.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class AntialiasingEffect : MonoBehaviour {
	/// <summary>
	/// Tuning values feed only some modes: offsetScale, blurRadius and showGeneratedNormals go to
	/// NFAA, the three edge values to FXAA3Console, and dlaaSharp picks the second DLAA pass.
	/// </summary>
	public AAMode mode = AAMode.FXAA3Console;
	public bool showGeneratedNormals = false;
	public float offsetScale = 0.2f;
	public float blurRadius = 18.0f;
	public float edgeThresholdMin = 0.05f;
	public float edgeThreshold = 0.2f;
	public float edgeSharpness = 4.0f;
	public bool dlaaSharp = false;

	public Shader ssaaShader;
	private Material ssaa;
	public Shader dlaaShader;
	private Material dlaa;
	public Shader nfaaShader;
	private Material nfaa;
	public Shader shaderFXAAPreset2;
	private Material materialFXAAPreset2;
	public Shader shaderFXAAPreset3;
	private Material materialFXAAPreset3;
	public Shader shaderFXAAII;
	private Material materialFXAAII;
	public Shader shaderFXAAIII;
	private Material materialFXAAIII;

	protected bool supportHDRTextures = true;
	protected bool supportDX11 = false;
	protected bool isSupported = true;
	
	
	/// <summary>
	/// Holds every material CreateMaterial builds, including ones replaced after a shader change,
	/// so OnDestroy can free them all.
	/// </summary>
	private List<Material> createdMaterials = new List<Material>();
	
	/// <summary>
	/// Returns null when the current mode's shader was missing or unsupported, since no material
	/// exists for it then.
	/// </summary>
	public Material CurrentAAMaterial () {
		Material mat = null;
				
		// pick the right aa method
		switch (mode) {
		case (AAMode.FXAA3Console):
		mat = materialFXAAIII;
		break;
		case (AAMode.FXAA2):
		mat = materialFXAAII;
		break;
		case (AAMode.FXAA1PresetA):
		mat = materialFXAAPreset2;
		break;
		case (AAMode.FXAA1PresetB):
		mat = materialFXAAPreset3;
		break;
		case (AAMode.NFAA):
		mat = nfaa;
		break;
		case (AAMode.SSAA):
		mat = ssaa;
		break;
		case (AAMode.DLAA):
		mat = dlaa;
		break;
		default:
		mat = null;
		break;
		}

		return mat;
	}

	public bool CheckResources () {
		// Its return value is ignored here; it resets isSupported and refreshes the capability
		// flags before the materials are built.
		CheckSupport (false);
						
		materialFXAAPreset2 = CreateMaterial(shaderFXAAPreset2, materialFXAAPreset2);
		materialFXAAPreset3 = CreateMaterial(shaderFXAAPreset3, materialFXAAPreset3);
		materialFXAAII = CreateMaterial(shaderFXAAII, materialFXAAII);
		materialFXAAIII = CreateMaterial(shaderFXAAIII, materialFXAAIII);
		nfaa = CreateMaterial(nfaaShader, nfaa);
		ssaa = CreateMaterial(ssaaShader, ssaa);		
		dlaa = CreateMaterial(dlaaShader, dlaa);			

		// Only the SSAA shader decides support; any other missing shader just leaves its material
		// null, and that mode falls back to a plain copy.
		if (!ssaaShader || !ssaaShader.isSupported) {
			// unsupported
			NotSupported ();
			ReportAutoDisable ();
		}
	
		return isSupported;	
	}
	
	protected Material CreateMaterial (Shader shader, Material material) {
		if (!shader) { 
			Debug.Log("Missing shader in " + ToString());
			return null;
		}
		
		// Reuse needs the same shader and continued support, so assigning a different shader
		// yields a fresh material on the next check.
		if (material && (material.shader == shader) && (shader.isSupported))
			return material;
		
		if (!shader.isSupported) {
			return null;
		}
		else {
			// DontSave keeps this runtime material out of the saved scene; the list entry is what
			// lets RemoveCreatedMaterials destroy it later.
			material = new Material(shader);	
			createdMaterials.Add(material);
			material.hideFlags = HideFlags.DontSave;	
			return material;
		}
	}
	
	protected void NotSupported () {
		enabled = false;
		isSupported = false;
		return;
	}
	
	protected void ReportAutoDisable () {
		Debug.LogWarning ("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
	}
	
	protected bool CheckSupport(bool needDepth)
	{
		isSupported = true;			
		supportHDRTextures = SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.ARGBHalf);
		supportDX11 = SystemInfo.graphicsShaderLevel >= 50 && SystemInfo.supportsComputeShaders;

        if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
        {
            NotSupported();
            return false;
        }
		
		if (needDepth && !SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.Depth)) {
			NotSupported ();
			return false;
		}
		
		// CheckResources passes false, so no depth texture is requested from the camera.
		if (needDepth)
			GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;

		return true;
	}

	protected void Start () {
		CheckResources ();
	}
	
	void OnEnable () {
		isSupported = true;
	}
	
	private void OnDestroy() {
		RemoveCreatedMaterials ();
	}
	
	private void RemoveCreatedMaterials () {
		// Each entry is removed before it is destroyed, so the list ends empty; DestroyImmediate
		// also works in edit mode, where ExecuteInEditMode lets this component run.
		while (createdMaterials.Count > 0) {
			Material mat = createdMaterials[0];
			createdMaterials.RemoveAt(0);
			DestroyImmediate(mat);
        }
	}
	
	public void OnRenderImage (RenderTexture source, RenderTexture destination){
		// When unsupported, the image is passed through unchanged rather than left unwritten.
		if (CheckResources()==false) {
			Graphics.Blit (source, destination);
			return;
		}
		
		// pick the right aa method
		if ((mode == AAMode.FXAA3Console) && (materialFXAAIII != null)) {
			materialFXAAIII.SetFloat ("_EdgeThresholdMin", edgeThresholdMin );
			materialFXAAIII.SetFloat ("_EdgeThreshold", edgeThreshold );
			materialFXAAIII.SetFloat ("_EdgeSharpness", edgeSharpness );
			Graphics.Blit (source, destination, materialFXAAIII);
		}
		else if ((mode == AAMode.FXAA1PresetB) && (materialFXAAPreset3 != null)) {
			Graphics.Blit (source, destination, materialFXAAPreset3);
		}
		else if ((mode == AAMode.FXAA1PresetA) && (materialFXAAPreset2 != null)) {
			// Anisotropic level 4 applies to this pass only; level 0 is restored afterwards for
			// later uses of the source.
			source.anisoLevel = 4;
			Graphics.Blit (source, destination, materialFXAAPreset2);
			source.anisoLevel = 0;		
		}
		else if ((mode == AAMode.FXAA2) && (materialFXAAII != null)) {
			Graphics.Blit (source,  destination, materialFXAAII);	
		}
		else if ((mode == AAMode.SSAA) && (ssaa != null)) {
			Graphics.Blit (source, destination, ssaa);
		}
		else if ((mode == AAMode.DLAA) && (dlaa != null)) {
			source.anisoLevel = 0;			
			// Pass 0 writes into a temporary texture the size of the source, then pass 1, or pass
			// 2 when dlaaSharp is set, writes the result; the temporary is released in the same
			// frame.
			RenderTexture interim = RenderTexture.GetTemporary(source.width, source.height);
			Graphics.Blit (source, interim, dlaa, 0);
			Graphics.Blit (interim, destination, dlaa, dlaaSharp ? 2 : 1);
			RenderTexture.ReleaseTemporary(interim);
		}
		// nfaa
		else if ((mode == AAMode.NFAA) && (nfaa != null)) {
			source.anisoLevel = 0;	
			nfaa.SetFloat ("_OffsetScale", offsetScale );
			nfaa.SetFloat ("_BlurRadius", blurRadius );
			Graphics.Blit (source, destination, nfaa, showGeneratedNormals ? 1 : 0);
		}
		// just copy
		else {
			// Reached when the selected mode's material is null.
			Graphics.Blit (source, destination);		
		}
	}
} 
