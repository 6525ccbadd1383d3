/*
 * Declares two animation steps, each signalling completion through its onFinished callback.
 */
using System;

using UnityEngine;

namespace LORBEVIA
{
    // 演出前正常.
    public interface IPreliminaryAnimation
    {
        void PreliminaryOperation(Action onFinished);
    }

    // 演出アニメーション.
    public interface IAppearanceAnimation
    {
        void Appearance(Action onFinished);
    }
}
