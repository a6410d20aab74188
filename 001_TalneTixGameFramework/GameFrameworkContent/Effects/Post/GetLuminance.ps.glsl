varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    float luminance = dot(texture2D(SpriteTex, vTexCoord0.xy).rgb, vec3(0.2126, 0.7152, 0.0722));
    gl_FragColor = vec4(luminance, luminance, luminance, 1.0);
}
