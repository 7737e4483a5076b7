/*
 * Contract for the controller behind an avatar's model, which switches model and view from a model
 * name, a first-person flag and a male flag. Paired Start and Is calls launch attack, use,
 * special, raging and hit animations and report whether each is still playing, while others start
 * reload, jump, fire and death. Setters drive speed, head and arm angles, aiming, crouching,
 * visibility, skin texture and ragdoll, and getters expose the head and right hand transforms.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IAvatarController {
    void SwitchModelAndView(string _modelName, bool _bFPV, bool _bMale);
    bool IsAnimationAttackPlaying();
    void StartAnimationAttack();
    bool IsAnimationUsePlaying();
    void StartAnimationUse();
    bool IsAnimationSpecialAttackPlaying();
    void StartAnimationSpecialAttack();
    bool IsAnimationSpecialAttack2Playing();
    void StartAnimationSpecialAttack2();
    bool IsAnimationRagingPlaying();
    void StartAnimationRaging();
    Texture2D GetTexture();
    void SetAlive();
    void SetWalkingSpeed(float _f);
    void SetHeadAngles(float _nick, float _yaw);
    void SetArmsAngles(float _rightArmAngle, float _leftArmAngle);
    void SetAiming(bool _bEnable);
    void SetCrouching(bool _bEnable);
    void SetVisible(bool _b);
    Texture2D SetSkinTexture(Texture2D _newTexture, bool _bMakeACopy);
    void SetRagdollEnabled(bool _b);
    void StartAnimationReloading();
    void StartAnimationJumping();
    void StartAnimationFiring();
    void StartAnimationHit(bool _bHead, int _dir, int _hitDamage);
    bool IsAnimationHitRunning();
    void StartDeathAnimation();
    void SetInRightHand(Transform _transform);
    Transform GetRightHandTransform();
    Transform GetHead();
    void SetLookPosition(Vector3 _pos);
}
