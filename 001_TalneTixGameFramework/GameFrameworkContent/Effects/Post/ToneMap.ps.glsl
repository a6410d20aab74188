varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy);
    float average = texture2D(LuminanceTex, vec2(0.5)).r;
    vec3 scaled = color.rgb * gMiddleGrey / (average + 0.001);
    vec3 mapped = scaled * (1.0 + scaled / (gMaxLuminance * gMaxLuminance)) / (1.0 + scaled);
#ifdef BLOOM
    mapped += texture2D(BloomTex, vTexCoord0.xy).rgb;
#endif
    gl_FragColor = vec4(mapped, 1.0);
}
