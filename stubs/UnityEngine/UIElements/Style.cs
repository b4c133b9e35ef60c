// Stand-in for UI Toolkit styles: inline IStyle, resolvedStyle, the Style* value types, lengths, keywords and
// style enums, plus MeshGenerationContext/Painter2D as no-ops (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Unity's StyleKeyword also has Initial, which this stub lacks.
    /// </summary>
    public enum StyleKeyword { Undefined, Null, Auto, None }
    public enum LengthUnit { Pixel, Percent }
    /// <summary>
    /// Only degrees exist here; Unity's AngleUnit also has Gradian, Radian and Turn.
    /// </summary>
    public enum AngleUnit { Degree }
    public enum DisplayStyle { Flex, None }
    public enum Position { Relative, Absolute }
    /// <summary>
    /// This and the next three enums keep only some of Unity's members, so their numbers can
    /// differ. Unity's FlexDirection is Column, ColumnReverse, Row, RowReverse, so Row is 2 there
    /// and 1 here. Wrap lacks WrapReverse, Align lacks FlexStart, FlexEnd and Stretch, and Justify
    /// lacks SpaceBetween and SpaceAround.
    /// </summary>
    public enum FlexDirection { Column, Row }
    public enum Wrap { NoWrap, Wrap }
    public enum Align { Auto, Center }
    public enum Justify { FlexStart, Center, FlexEnd }
    public enum Overflow { Visible, Hidden }
    /// <summary>
    /// Unity's WhiteSpace also has NoWrap.
    /// </summary>
    public enum WhiteSpace { Normal }
    public enum PickingMode { Position, Ignore }

    internal interface IStyleValue
    {
        StyleKeyword keyword { get; }
    }

    public struct Length
    {
        public float value;
        public LengthUnit unit;
        public Length(float value) : this(value, LengthUnit.Pixel) { }
        public Length(float value, LengthUnit unit) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public override string ToString() => value + (unit == LengthUnit.Percent ? "%" : "px");
    }

    public struct Angle
    {
        public float value;
        public AngleUnit unit;
        public Angle(float value, AngleUnit unit) { this.value = value; this.unit = unit; }
    }

    public struct Rotate
    {
        public Angle angle;
        public Rotate(Angle angle) { this.angle = angle; }
    }

    public struct Background
    {
        public Texture2D texture;
        public RenderTexture renderTexture;
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
        public static Background FromRenderTexture(RenderTexture rt) => new Background { renderTexture = rt };
    }

    public struct StyleLength : IStyleValue
    {
        public Length value;
        public StyleKeyword keyword { get; set; }
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleFloat : IStyleValue
    {
        public float value;
        public StyleKeyword keyword { get; set; }
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = 0f; keyword = k; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleColor : IStyleValue
    {
        public Color value;
        public StyleKeyword keyword { get; set; }
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
    }

    public struct StyleEnum<T> : IStyleValue where T : struct, IConvertible
    {
        public T value;
        public StyleKeyword keyword { get; set; }
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleBackground : IStyleValue
    {
        public Background value;
        public StyleKeyword keyword { get; set; }
        public StyleBackground(Texture2D v) : this(Background.FromTexture2D(v)) { }
        public StyleBackground(Background v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackground(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackground(Texture2D v) => new StyleBackground(v);
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    public struct StyleRotate : IStyleValue
    {
        public Rotate value;
        public StyleKeyword keyword { get; set; }
        public StyleRotate(Rotate v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleRotate(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleRotate(Rotate v) => new StyleRotate(v);
        public static implicit operator StyleRotate(StyleKeyword k) => new StyleRotate(k);
    }

    // Unity's IStyle interface, here one class holding the element's inline values; an unset property reads
    // as StyleKeyword.Null, and writing StyleKeyword.Null removes the inline value.
    public sealed class IStyle
    {
        private readonly VisualElement owner;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal IStyle(VisualElement owner) { this.owner = owner; }

        private T G<T>(T unset, [CallerMemberName] string n = null) => values.TryGetValue(n, out object v) ? (T)v : unset;
        private StyleLength L([CallerMemberName] string n = null) => G<StyleLength>(StyleKeyword.Null, n);
        private StyleFloat F([CallerMemberName] string n = null) => G<StyleFloat>(StyleKeyword.Null, n);
        private StyleColor C([CallerMemberName] string n = null) => G<StyleColor>(StyleKeyword.Null, n);
        private StyleEnum<T> E<T>([CallerMemberName] string n = null) where T : struct, IConvertible => G<StyleEnum<T>>(StyleKeyword.Null, n);

        private void S<T>(T v, [CallerMemberName] string n = null) where T : IStyleValue
        {
            if (v.keyword == StyleKeyword.Null) values.Remove(n);
            else values[n] = v;
            owner.MarkGeometryDirty();
        }

        public StyleLength width { get => L(); set => S(value); }
        public StyleLength height { get => L(); set => S(value); }
        public StyleLength minWidth { get => L(); set => S(value); }
        public StyleLength maxWidth { get => L(); set => S(value); }
        public StyleLength left { get => L(); set => S(value); }
        public StyleLength top { get => L(); set => S(value); }
        public StyleLength right { get => L(); set => S(value); }
        public StyleLength bottom { get => L(); set => S(value); }
        public StyleLength marginLeft { get => L(); set => S(value); }
        public StyleLength marginTop { get => L(); set => S(value); }
        public StyleLength marginRight { get => L(); set => S(value); }
        public StyleLength marginBottom { get => L(); set => S(value); }
        public StyleLength paddingLeft { get => L(); set => S(value); }
        public StyleLength paddingTop { get => L(); set => S(value); }
        public StyleLength paddingRight { get => L(); set => S(value); }
        public StyleLength paddingBottom { get => L(); set => S(value); }
        public StyleLength borderTopLeftRadius { get => L(); set => S(value); }
        public StyleLength borderTopRightRadius { get => L(); set => S(value); }
        public StyleLength borderBottomLeftRadius { get => L(); set => S(value); }
        public StyleLength borderBottomRightRadius { get => L(); set => S(value); }
        public StyleLength fontSize { get => L(); set => S(value); }
        public StyleFloat borderLeftWidth { get => F(); set => S(value); }
        public StyleFloat borderTopWidth { get => F(); set => S(value); }
        public StyleFloat borderRightWidth { get => F(); set => S(value); }
        public StyleFloat borderBottomWidth { get => F(); set => S(value); }
        public StyleFloat flexGrow { get => F(); set => S(value); }
        public StyleFloat flexShrink { get => F(); set => S(value); }
        public StyleFloat opacity { get => F(); set => S(value); }
        public StyleColor color { get => C(); set => S(value); }
        public StyleColor backgroundColor { get => C(); set => S(value); }
        public StyleColor borderLeftColor { get => C(); set => S(value); }
        public StyleColor borderTopColor { get => C(); set => S(value); }
        public StyleColor borderRightColor { get => C(); set => S(value); }
        public StyleColor borderBottomColor { get => C(); set => S(value); }
        public StyleColor unityBackgroundImageTintColor { get => C(); set => S(value); }
        public StyleBackground backgroundImage { get => G<StyleBackground>(StyleKeyword.Null); set => S(value); }
        public StyleRotate rotate { get => G<StyleRotate>(StyleKeyword.Null); set => S(value); }
        public StyleEnum<DisplayStyle> display { get => E<DisplayStyle>(); set => S(value); }
        public StyleEnum<Position> position { get => E<Position>(); set => S(value); }
        public StyleEnum<FlexDirection> flexDirection { get => E<FlexDirection>(); set => S(value); }
        public StyleEnum<Wrap> flexWrap { get => E<Wrap>(); set => S(value); }
        public StyleEnum<Align> alignItems { get => E<Align>(); set => S(value); }
        public StyleEnum<Justify> justifyContent { get => E<Justify>(); set => S(value); }
        public StyleEnum<Overflow> overflow { get => E<Overflow>(); set => S(value); }
        public StyleEnum<WhiteSpace> whiteSpace { get => E<WhiteSpace>(); set => S(value); }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get => E<FontStyle>(); set => S(value); }
        public StyleEnum<TextAnchor> unityTextAlign { get => E<TextAnchor>(); set => S(value); }
    }

    // Unity's IResolvedStyle: the style-derived layout rect, or the inline value, else the default.
    public sealed class IResolvedStyle
    {
        private readonly VisualElement owner;
        internal IResolvedStyle(VisualElement owner) { this.owner = owner; }
        public float width => owner.layout.width;
        public float height => owner.layout.height;
        public float left => owner.layout.x;
        public float top => owner.layout.y;
        /// <summary>
        /// Only the element's own inline colour counts. In Unity, when no inline value is set, the
        /// resolved colour is inherited from ancestors and style sheets, so it need not be black.
        /// </summary>
        public Color color => owner.style.color.keyword == StyleKeyword.Undefined ? owner.style.color.value : Color.black;
    }

    // Vector drawing API; nothing is drawn.
    public class Painter2D
    {
        public Color fillColor { get; set; } = Color.white;
        public void BeginPath() { }
        public void ClosePath() { }
        public void MoveTo(Vector2 pos) { }
        public void LineTo(Vector2 pos) { }
        public void Fill() { }
    }

    public class MeshGenerationContext
    {
        /// <summary>
        /// Never assigned here, so it stays null; in Unity it is the element whose content is being
        /// generated.
        /// </summary>
        public VisualElement visualElement { get; }
        public Painter2D painter2D { get; } = new Painter2D();
    }
}
