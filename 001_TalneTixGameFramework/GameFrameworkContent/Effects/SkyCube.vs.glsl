varying vec4 vDirection;

void main()
{
    vDirection = vec4(vs_v0.xyz, 0.0);
    gl_Position = vec4(vs_v0.xyz, 1.0) * gViewProjXf;
    // The sky is drawn at the far plane.
    gl_Position.z = gl_Position.w;
    POS_FIXUP
}
