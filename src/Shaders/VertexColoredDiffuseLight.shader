// The atlas shader that TVoxelAtlas and TVoxelOptions name: vertex colour times atlas texture, lit diffuse.
Shader "Voxelizzer/Vertex Colored Diffuse Light" {
	Properties {
		_MainTex ("Atlas (RGB)", 2D) = "white" {}
	}
	SubShader {
		Tags { "RenderType"="Opaque" }
		CGPROGRAM
		#pragma surface surf Lambert

		sampler2D _MainTex;

		struct Input {
			float2 uv_MainTex;
			float4 color : COLOR;
		};

		void surf (Input IN, inout SurfaceOutput o) {
			o.Albedo = tex2D(_MainTex, IN.uv_MainTex).rgb * IN.color.rgb;
		}
		ENDCG
	}
	Fallback "Diffuse"
}
