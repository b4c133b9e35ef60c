/*
 * Builds the explanation entries for the Diagnosis panel's buttons as plain data. Build creates
 * one Block per button in a fixed order, attaches Swatch chips that pair a PaintIssueKind with the
 * text shown beside its color, and adds each block to a new list. It then passes the finished list
 * to AppendWhiteNote, which adds a closing paragraph to every entry's detail. Which paragraph an
 * entry gets depends on its isRamp flag. Nothing is cached or shared between calls, so each Build
 * call returns a new list of new objects.
 */
using System.Collections.Generic;

/// <summary>
/// The results-key entry for each Diagnosis button.
///
/// A pure data table on purpose: no Unity types in the signatures, so the
/// wiring stays where Unity UI objects are created and this stays readable
/// from top to bottom.
/// </summary>
public static class DiagnosisKeyEntries {
    /// <summary>Which button's explanation to open.</summary>
    public enum Action {
        /// <summary>
        /// The declaration order here is not the order Build adds entries in. Build adds Issues,
        /// FlippedNormals, OneSided, Unpainted, Hidden, Unlit, then Density. So an Action's numeric
        /// value is not its index in the built list, and an entry has to be found by comparing its
        /// action field.
        /// </summary>
        Issues, Hidden, Unlit, Unpainted, Density,
        FlippedNormals,
        OneSided,
    }

    /// <summary>
    /// One paintable category and what its chip means.
    /// </summary>
    public class Swatch {
        /// <summary>
        /// The category whose chip color this swatch explains, for example
        /// PaintIssueKind.UvOverlap.
        /// </summary>
        public PaintIssueKind kind;
        /// <summary>
        /// The text shown next to the chip.
        /// </summary>
        public string meaning;
        /// <summary>
        /// Stores both arguments as given, without checking them, so a null meaning is kept as
        /// null.
        /// </summary>
        public Swatch(PaintIssueKind k, string what) { kind = k; meaning = what; }
    }

    /// <summary>One button's explanation.</summary>
    public class Block {
        /// <summary>
        /// Build gives each Action to only one block, so this works as the entry's key.
        /// </summary>
        public Action action;
        public string title;
        /// <summary>The Diagnosis panel button this entry is for.</summary>
        public string buttonName;
        /// <summary>
        /// A short line under the title. The longer text lives in detail.
        /// </summary>
        public string summary;
        /// <summary>
        /// AppendWhiteNote adds to this after Build has set it, so the stored text always ends with
        /// one of the two white-meaning paragraphs.
        /// </summary>
        public string detail;
        /// <summary>True only for the one entry whose result is a RAMP rather than
        /// a CATEGORY mark.</summary>
        public bool isRamp;
        /// <summary>
        /// Only the Flipped Normals block assigns this. Every other block leaves it null, so any
        /// reader of this field has to handle null.
        /// </summary>
        public string caution;
        /// <summary>
        /// Starts as an empty list so Build can call Add without a null check. The density block
        /// never adds to it and keeps it empty.
        /// </summary>
        public List<Swatch> swatches = new List<Swatch>();
    }

    /// <summary>Build the entry list.</summary>
    public static List<Block> Build() {
        // A new list on every call, so a caller can reorder or edit it without affecting later
        // calls.
        List<Block> list = new List<Block>();

        // Leaves caution null and isRamp false, so this entry gets the "checked and fine" note.
        var issues = new Block { action = Action.Issues, title = "Issues",
            buttonName = "paint-issues-btn",
            summary = "Faults in the mesh itself.",
            detail =
                "Walks every polygon looking for five kinds of fault and paints each one a " +
                "different color. This is the one to run on a model you did not build yourself, " +
                "before you spend an afternoon painting it. Not everything it marks is a bug - " +
                "overlapping UVs and open edges are normal on plenty of good models - so it " +
                "reports what is TRUE and lets you decide.\n\n" +
                "THE FIRST TWO COLORS ARE DRAWN ON THE MESH, NOT ON THE LAYER, and that is not a " +
                "style choice. Both of them mean \"this face has no area on the texture\" - so " +
                "there is nowhere for their paint to go, and for a long time they were counted " +
                "in this window and invisible on the model. They are now marked with solid " +
                "geometry laid over the model instead: magenta over the unmapped faces, and a " +
                "small red marker at each broken face, because a zero-area face cannot be drawn " +
                "at all. Those markings are not paint, they are not on any layer, and they are " +
                "not in your export. Clear removes them.\n\n" +
                "It still runs all five checks. FLIPPED NORMALS and ONE-SIDED POLYGONS have their " +
                "own sections below as well, so you can run either on its own and read it without " +
                "the other four colors around it - which for those two is usually the only way " +
                "to read it at all."
        };
        // Swatches are kept in the order they are added. This entry ends up with three, in the
        // order Geometry, UvUnmapped, UvOverlap.
        issues.swatches.Add(new Swatch(PaintIssueKind.Geometry,
            "Zero-area faces, faces whose corners collapsed onto each other, or a vertex at an " +
            "impossible position. These hold no paint and can break bakes and exports. Always " +
            "worth fixing. Shown as a small red marker floating at each broken face rather than " +
            "as paint - a zero-area face cannot be drawn, so the marker points at where it is."));
        issues.swatches.Add(new Swatch(PaintIssueKind.UvUnmapped,
            "These faces have no area on the texture, so there is literally nowhere for their " +
            "paint to go. If a part of your model refuses to take paint, this is usually why. " +
            "Mesh Tools > Rebuild UVs fixes it. Drawn as solid magenta over the faces themselves " +
            "rather than as paint, because paint is the one thing they cannot hold."));
        issues.swatches.Add(new Swatch(PaintIssueKind.UvOverlap,
            "These faces share texture space with other faces, so painting here also paints " +
            "somewhere else on the model. That is the cause of the oldest confusing bug in " +
            "texture painting. It is also completely normal on a mirrored model, where it " +
            "halves texture cost on purpose."));
        // Issues is added first, which makes it index 0 of the returned list.
        list.Add(issues);

        // This is the only block that sets caution. Its detail says results can be wrong in both
        // directions, and the single swatch below points back to that caution.
        var flipped = new Block { action = Action.FlippedNormals, title = "Flipped Normals",
            buttonName = "paint-flipped-btn",
            summary = "Faces that light as if they faced the other way.",
            caution =
                "EXPERIMENTAL - this check can be wrong in BOTH directions. Trust it as a lead, " +
                "not as a verdict, and confirm what it marks by eye.",
            detail =
                "Compares the order a face's corners are wound in against the vertex normals the " +
                "file actually shipped with. When the two disagree, the face shades as if it " +
                "pointed the other way - the classic symptom is a panel that goes dark or " +
                "invisible from the side you are looking at, usually from an import that came " +
                "through a mirror or a negative scale.\n\n" +
                "WHY IT IS EXPERIMENTAL, in one sentence: on a mesh whose normals were computed " +
                "FROM its winding, the two can never disagree, so this check finds nothing " +
                "however inside out the model is. That covers most meshes any importer has " +
                "smoothed, which is most meshes. It can also mark faces that are perfectly fine " +
                "- hard-edged and hand-authored normals, and deliberately double-sided cards, " +
                "both look like a disagreement to it.\n\n" +
                "So a clean result here is NOT a guarantee that your normals are right, and a " +
                "marked face is a face worth looking at rather than a face that is wrong. It is " +
                "on its own button for exactly that reason: sitting inside the Issues result it " +
                "was one color among five, and a color in a legend gets believed. A face that " +
                "points into a sealed solid is a different question and is answered by Hidden, " +
                "not here."
        };
        // Shares the caution's wording by reference ("see the caution above"), so this text
        // assumes caution is shown near the swatches.
        flipped.swatches.Add(new Swatch(PaintIssueKind.FlippedNormal,
            "The face is wound the opposite way to its own normals. See the caution above " +
            "before you act on it."));
        // Added second, directly after Issues.
        list.Add(flipped);
        // The variable is called shell, but its action is OneSided and its id is
        // paint-one-sided-btn.
        var shell = new Block { action = Action.OneSided, title = "One-Sided Polygons",
            buttonName = "paint-one-sided-btn",
            summary = "Where the surface is not closed.",
            detail =
                "Marks every polygon touching an edge that is not shared by exactly two faces: " +
                "an edge with only ONE face is a hole or a border, and an edge with three or " +
                "more is a fin or a wall meeting a wall.\n\n" +
                "MOST MODELS LIGHT UP AND MOST OF IT IS FINE. A game mesh is a hollow shell built " +
                "to be seen from outside, so its every border is one-sided on purpose. That is " +
                "the reason this moved out of the Issues result: a wide yellow swathe that means " +
                "nothing sat next to four colors that mean something, and drowned them.\n\n" +
                "It matters when the model has to be SOLID - 3D printing, booleans, a physics " +
                "collider, or a Save Solid export - because none of those can make sense of a " +
                "surface with a hole in it. It is also how you find the hole you did not know " +
                "about: a shell that should be closed and is not.\n\n" +
                "Edges are matched by POSITION, not by index, so the UV seams all over a normal " +
                "model do not report as holes. Faces this check would have marked only because a " +
                "zero-area sliver sits next to them are left alone - that fault is Bad geometry's, " +
                "and it is reported there."
        };
        // This entry's only chip. It covers both an edge used by a single face and an edge used by
        // three or more.
        shell.swatches.Add(new Swatch(PaintIssueKind.NonManifold,
            "An edge here is used by only one face - a hole or a border - or by three or more."));
        // Added third.
        list.Add(shell);

        // It only looks at paint LAYERS, not at the base layer and not at this
        // window's own Diagnosis layer.
        var empty = new Block { action = Action.Unpainted, title = "Unpainted",
            buttonName = "paint-unpainted-btn",
            summary = "Did I miss a spot?",
            detail =
                "Marks every polygon that no paint layer has ever touched, so the parts still " +
                "showing the model's original texture stop hiding in plain sight. Worth running " +
                "before any export: a missed patch on a model that came with a decent texture " +
                "does not look wrong, it looks like the model, and you find it two days later. " +
                "The base layer does not count as paint, and neither does this window's own " +
                "Diagnosis layer. Layers you have hidden DO count - this is about work you did, " +
                "not about what is on screen right now."
        };
        // The only chip for Unpainted. Its wording is about texels, while the detail is about
        // polygons.
        empty.swatches.Add(new Swatch(PaintIssueKind.Unpainted,
            "No layer has written a texel this face uses."));
        // Added fourth.
        list.Add(empty);

        // The detail describes a cancellable, progress-reporting run. This block only holds that
        // text.
        var hidden = new Block { action = Action.Hidden, title = "Hidden",
            buttonName = "paint-hidden-btn",
            summary = "Paint that is out of sight, wholly or partly.",
            detail =
                "Fires rays outward from every polygon in a spread of directions. If not one of " +
                "them escapes the model, nothing outside can see that polygon - the inside of a " +
                "sealed pipe, the underside of a foot welded to a base, the back of a hatch that " +
                "never opens. Paint there is texture spent on nothing.\n\n" +
                "IT MARKS PARTLY BURIED POLYGONS TOO, and that is on purpose rather than a false " +
                "positive. The test is per polygon, so a face that is half sunk into another part " +
                "gets marked - and it should, because half the paint you put on it is going " +
                "nowhere. Read the marking as \"some or all of this is not visible\", not as " +
                "\"this is broken\".\n\n" +
                "Takes a moment on a heavy model and shows progress in the status bar; press the " +
                "button again to cancel. It errs toward calling things visible, so it will " +
                "under-report rather than wrongly black something out."
        };
        // The chip says "some or all" to match the detail's point that partly buried faces are
        // marked on purpose.
        hidden.swatches.Add(new Swatch(PaintIssueKind.Hidden,
            "Some or all of the painted area here cannot be seen from outside."));
        // Added fifth.
        list.Add(hidden);

        // The detail says ambient light is ignored and a zero-brightness key light still counts.
        // These are statements shown to the user and are not computed here.
        var unlitIssue = new Block { action = Action.Unlit, title = "Unlit",
            buttonName = "paint-unlit-btn",
            summary = "Where the light never lands.",
            detail =
                "Marks every polygon that no light in the scene reaches, either because it " +
                "turns away from every light or because something blocks the path. Detail " +
                "painted there will never be read, so it tells you where NOT to spend your " +
                "time. Two things to know. Ambient light is ignored on purpose - it reaches " +
                "every surface equally, so counting it would mean nothing is ever unlit. And " +
                "the key light counts even while its brightness is turned down to zero, which " +
                "is how the app starts: the answer is about where that light POINTS, and the " +
                "status bar says so when every light is off."
        };
        // The only chip for Unlit.
        unlitIssue.swatches.Add(new Swatch(PaintIssueKind.Unlit,
            "No light in the scene reaches this face."));
        // Added sixth.
        list.Add(unlitIssue);

        // The ramp gives every face a color, so this entry has no swatches.
        var density = new Block { action = Action.Density, title = "Texel Density",
            buttonName = "paint-density-btn",
            summary = "How much texture each part actually gets.",
            isRamp = true,
            detail =
                "TEXEL DENSITY IS HOW MANY PIXELS OF TEXTURE COVER ONE UNIT OF SURFACE. A face " +
                "that gets 200 pixels per unit will hold crisp detail; a face that gets 20 will " +
                "look soft and blurry no matter how carefully you paint it, because the texture " +
                "simply does not have the pixels. It is decided by the UV layout, not by you - a " +
                "part given a small corner of the UV square is starved however big you make the " +
                "canvas.\n\n" +
                "This paints the whole model as a heat map so you can see the imbalance at a " +
                "glance: BLUE is stretched thin, RED is dense. The usual thing it catches is one " +
                "part that will always look blurry next to its neighbors, and the fix is the UV " +
                "layout - give the starved part more room.\n\n" +
                "There is no correct value, so the scale describes THIS model at THIS resolution " +
                "and nothing else. That is why the two numbers matter more than the colors: an " +
                "even model in one narrow band still paints a full rainbow, because the ramp " +
                "always spans whatever spread it found."
        };
        // Added last, with no swatches.
        list.Add(density);

        // Runs once, after every block exists and has its isRamp value. Because the blocks were
        // created in this same call, each detail gets exactly one note.
        AppendWhiteNote(list);
        // Returns seven blocks, none of them null.
        return list;
    }

    /// <summary>
    /// Appends to each entry's detail what white means in its result: not
    /// measured on the ramp, checked and fine on every other entry.
    /// </summary>
    private static void AppendWhiteNote(List<Block> blocks) {
        // Walks the list by index and changes each block in place, so the caller's list reflects
        // the change.
        for (int i = 0; i < blocks.Count; i++) {
            // Skips null slots instead of throwing on them.
            if (blocks[i] == null) continue;
            // Uses += on detail. C# treats a null string as empty here, so a block with no detail
            // would get only the note. Density (isRamp true) gets "WHITE MEANS NOT MEASURED".
            // Every other block, for example Issues with isRamp false, gets "WHITE MEANS CHECKED
            // AND FINE". The leading "\n\n" sets the note off as its own paragraph.
            blocks[i].detail += blocks[i].isRamp
                ? "\n\nWHITE MEANS NOT MEASURED. The ramp covers everything this check could " +
                  "measure, so white is what was left over - faces with no usable UV area to " +
                  "measure against. On most models there is none of it. It is painted onto a " +
                  "layer called Diagnosis; delete that layer and everything is exactly as you " +
                  "left it."
                : "\n\nWHITE MEANS CHECKED AND FINE. Every run paints the whole model onto a " +
                  "layer called Diagnosis, so anything this check did not mark comes back " +
                  "white. A model that comes back solid white passed. Delete the Diagnosis " +
                  "layer and everything is exactly as you left it.";
        }
    }
}
