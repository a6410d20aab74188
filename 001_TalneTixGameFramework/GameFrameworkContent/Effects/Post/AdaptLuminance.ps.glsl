varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    float current = texture2D(CurrentLumTex, vec2(0.5)).r;
    float last = texture2D(LastLumTex, vec2(0.5)).r;
    float adapted = last + (current - last) * (1.0 - exp(-gFrameElapsedSeconds * gLightAdjustmentRate));
    gl_FragColor = vec4(adapted, adapted, adapted, 1.0);
}
