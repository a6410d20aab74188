varying vec4 vDirection;

void main()
{
    gl_FragColor = textureCube(CubeTex, vDirection.xyz) * gTint;
}
