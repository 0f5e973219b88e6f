/*
 * Builds a fixed palette of solid-color brushes through a long run of static factory methods
 * nested inside the application class. Each Build_ method accepts an IServiceProvider and returns
 * a newly constructed SolidColorBrush. The brush's Color comes from Color.FromUInt32, which reads
 * the 32-bit number as packed ARGB with alpha in the highest byte. No method reads or writes a
 * field, so calls need no order and may repeat. Several methods pass the same number, and
 * Build_190 through Build_206 repeat Build_127 through Build_143 value for value. Editing one
 * color therefore leaves its twins unchanged.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace ObdaZa;

public partial class App : Avalonia.Application
{
    private partial class XamlClosure_1
    {
        /// <summary>
        /// Every call allocates a fresh brush rather than handing back a shared one, so a caller
        /// that later sets Color on the returned object changes only that object. The result does
        /// not depend on prov: passing null still returns the same brush, because the body never
        /// dereferences the provider.
        /// </summary>
        public static object Build_108(global::System.IServiceProvider prov)
        {
            // The literal goes straight into Color.FromUInt32 with no masking or shifting, so its
            // exact bit pattern becomes the color. Changing a color here means writing the full
            // 32-bit ARGB number, not only the red, green and blue part.
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290275610u) };
        }

        /// <summary>
        /// The declared return type is object, so a caller must cast, for example to
        /// SolidColorBrush or IBrush, before using brush members. The cast cannot fail, since the
        /// only path returns a SolidColorBrush.
        /// </summary>
        public static object Build_109(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4289939200u) };
        }

        /// <summary>
        /// Being static, this method needs no App instance and touches no shared state. It can run
        /// before or after any other Build_ method and still gives the same color.
        /// </summary>
        public static object Build_110(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280250240u) };
        }

        public static object Build_111(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(335544320u) };
        }

        public static object Build_112(global::System.IServiceProvider prov)
        {
            // FromUInt32 takes alpha from the top byte. Only numbers of at least 4278190080, where
            // that byte is 255, give a fully opaque color; any smaller number yields a color that
            // lets what lies beneath show through.
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4293978587u) };
        }

        public static object Build_113(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287004012u) };
        }

        /// <summary>
        /// Nothing derives one method's number from a neighbour's, and there is no table or loop.
        /// Each color lives only in its own literal, and a change must be made at every method
        /// meant to share it.
        /// </summary>
        public static object Build_114(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294173378u) };
        }

        public static object Build_115(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290808382u) };
        }

        public static object Build_116(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287257106u) };
        }

        public static object Build_117(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291271250u) };
        }

        /// <summary>
        /// Every factory has the same shape, IServiceProvider in and object out. Any of them can
        /// therefore be assigned to a Func&lt;IServiceProvider, object&gt; without an adapter.
        /// </summary>
        public static object Build_118(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287259688u) };
        }

        public static object Build_119(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292901376u) };
        }

        public static object Build_120(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4278628389u) };
        }

        public static object Build_121(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292268486u) };
        }

        /// <summary>
        /// The object initializer sets Color before the reference leaves the method, so no caller
        /// ever receives this brush still holding its default color.
        /// </summary>
        public static object Build_122(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4293058003u) };
        }

        /// <summary>
        /// The number here returns two methods later at Build_125, and Build_124's returns at
        /// Build_126. Build_123 to Build_126 thus alternate between two colors.
        /// </summary>
        public static object Build_123(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294703086u) };
        }

        public static object Build_124(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290163628u) };
        }

        /// <summary>
        /// Although this value equals Build_123's, each call still builds a separate brush, so the
        /// two never share an instance. Editing this literal does not carry over to Build_123.
        /// </summary>
        public static object Build_125(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294703086u) };
        }

        /// <summary>
        /// Matches Build_124 in the same way Build_125 matches Build_123: an equal color from a
        /// separate method, with a separate instance per call.
        /// </summary>
        public static object Build_126(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290163628u) };
        }

        /// <summary>
        /// Opens a run of seventeen values, through Build_143, that Build_190 to Build_206 repeat
        /// in the same order. A color changed here must also be changed at the method sixty-three
        /// numbers later, or the two runs drift apart.
        /// </summary>
        public static object Build_127(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291537749u) };
        }

        public static object Build_128(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4284453577u) };
        }

        public static object Build_129(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283080064u) };
        }

        public static object Build_130(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292713046u) };
        }

        public static object Build_131(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4282821053u) };
        }

        public static object Build_132(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4289301705u) };
        }

        public static object Build_133(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287338400u) };
        }

        public static object Build_134(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283061854u) };
        }

        public static object Build_135(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281521995u) };
        }

        /// <summary>
        /// From Build_127 up to Build_140 every number differs from the others. The run first
        /// repeats itself at Build_141.
        /// </summary>
        public static object Build_136(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292449858u) };
        }

        public static object Build_137(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291848239u) };
        }

        public static object Build_138(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291417822u) };
        }

        public static object Build_139(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4286417813u) };
        }

        public static object Build_140(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283999999u) };
        }

        /// <summary>
        /// Repeats Build_135, and Build_142 repeats Build_136, so those two numbers each appear
        /// twice in this run and twice more in its copy: four times apiece across the class.
        /// </summary>
        public static object Build_141(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281521995u) };
        }

        public static object Build_142(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292449858u) };
        }

        public static object Build_143(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292635485u) };
        }

        public static object Build_144(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279505939u) };
        }

        /// <summary>
        /// Build_145, Build_146 and Build_149 pass one number. Build_147, Build_150, Build_151,
        /// Build_153 and Build_154 share a second, and Build_148 and Build_152 a third. Ten methods
        /// from Build_145 to Build_154 therefore yield only three distinct colors.
        /// </summary>
        public static object Build_145(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279176974u) };
        }

        public static object Build_146(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279176974u) };
        }

        public static object Build_147(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280229402u) };
        }

        public static object Build_148(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279900439u) };
        }

        public static object Build_149(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279176974u) };
        }

        public static object Build_150(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280229402u) };
        }

        public static object Build_151(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280229402u) };
        }

        public static object Build_152(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279900439u) };
        }

        public static object Build_153(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280229402u) };
        }

        public static object Build_154(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280229402u) };
        }

        public static object Build_155(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294638069u) };
        }

        public static object Build_156(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4289769125u) };
        }

        public static object Build_157(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287005820u) };
        }

        /// <summary>
        /// Equal to Build_159, just as Build_160 equals Build_161. Each pair gives two separate
        /// brushes of one color, one per call.
        /// </summary>
        public static object Build_158(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(653982197u) };
        }

        public static object Build_159(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(653982197u) };
        }

        public static object Build_160(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(1308293621u) };
        }

        public static object Build_161(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(1308293621u) };
        }

        public static object Build_162(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(536541685u) };
        }

        public static object Build_163(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(402323957u) };
        }

        public static object Build_164(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(268106229u) };
        }

        public static object Build_165(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280953125u) };
        }

        /// <summary>
        /// Build_166 and Build_167 pass the same number, so they return equal but independent
        /// brushes.
        /// </summary>
        public static object Build_166(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4285176780u) };
        }

        public static object Build_167(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4285176780u) };
        }

        public static object Build_168(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(1727724021u) };
        }

        /// <summary>
        /// Build_169 through Build_175 each pass a number different from the others in that
        /// stretch, so none of those seven can stand in for another.
        /// </summary>
        public static object Build_169(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280627000u) };
        }

        public static object Build_170(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280689952u) };
        }

        public static object Build_171(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281746511u) };
        }

        public static object Build_172(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281084710u) };
        }

        public static object Build_173(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290106612u) };
        }

        public static object Build_174(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290829719u) };
        }

        public static object Build_175(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279710724u) };
        }

        /// <summary>
        /// Build_176 and Build_177 share one number; an edit to one leaves the other as it was.
        /// </summary>
        public static object Build_176(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4284717346u) };
        }

        public static object Build_177(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4284717346u) };
        }

        /// <summary>
        /// Build_178, Build_180 and Build_188 share one number, and Build_179, Build_181 and
        /// Build_189 share another. The pair alternates twice in a row, then returns once more
        /// after Build_182 to Build_187.
        /// </summary>
        public static object Build_178(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4282459138u) };
        }

        public static object Build_179(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290409751u) };
        }

        public static object Build_180(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4282459138u) };
        }

        public static object Build_181(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290409751u) };
        }

        /// <summary>
        /// Carries the same number as Build_184, with Build_183 in between using a different one.
        /// </summary>
        public static object Build_182(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294625141u) };
        }

        public static object Build_183(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287257110u) };
        }

        public static object Build_184(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294625141u) };
        }

        /// <summary>
        /// Build_185 to Build_187 sit between the second and third appearance of the Build_178
        /// pair, and each uses a number of its own.
        /// </summary>
        public static object Build_185(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4293446048u) };
        }

        public static object Build_186(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4294083840u) };
        }

        public static object Build_187(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292441943u) };
        }

        public static object Build_188(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4282459138u) };
        }

        public static object Build_189(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4290409751u) };
        }

        /// <summary>
        /// First method of the copy of Build_127 to Build_143. Nothing in code ties the two runs
        /// together, so they stay equal only if both are edited at once.
        /// </summary>
        public static object Build_190(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291537749u) };
        }

        public static object Build_191(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4284453577u) };
        }

        public static object Build_192(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283080064u) };
        }

        public static object Build_193(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292713046u) };
        }

        public static object Build_194(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4282821053u) };
        }

        public static object Build_195(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4289301705u) };
        }

        public static object Build_196(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4287338400u) };
        }

        public static object Build_197(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283061854u) };
        }

        public static object Build_198(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281521995u) };
        }

        public static object Build_199(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292449858u) };
        }

        public static object Build_200(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291848239u) };
        }

        public static object Build_201(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4291417822u) };
        }

        public static object Build_202(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4286417813u) };
        }

        public static object Build_203(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4283999999u) };
        }

        public static object Build_204(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281521995u) };
        }

        public static object Build_205(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292449858u) };
        }

        public static object Build_206(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292635485u) };
        }

        /// <summary>
        /// Build_207 to Build_213 each pass a different number, so this stretch gives seven
        /// distinct colors.
        /// </summary>
        public static object Build_207(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279441183u) };
        }

        public static object Build_208(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279112217u) };
        }

        public static object Build_209(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4278980630u) };
        }

        public static object Build_210(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279704870u) };
        }

        public static object Build_211(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279244060u) };
        }

        public static object Build_212(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4279639594u) };
        }

        public static object Build_213(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280231730u) };
        }

        /// <summary>
        /// Build_214, Build_215 and Build_216 all return the same color, each as its own new brush.
        /// </summary>
        public static object Build_214(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280034347u) };
        }

        public static object Build_215(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280034347u) };
        }

        public static object Build_216(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280034347u) };
        }

        public static object Build_217(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4292928487u) };
        }

        public static object Build_218(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4289310909u) };
        }

        /// <summary>
        /// Matches Build_221, with Build_220 between them passing a different number.
        /// </summary>
        public static object Build_219(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281087556u) };
        }

        public static object Build_220(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4280955712u) };
        }

        /// <summary>
        /// Last factory in the class; its color repeats Build_219's. A new color added after it
        /// would follow the same shape: static, taking IServiceProvider, returning object.
        /// </summary>
        public static object Build_221(global::System.IServiceProvider prov)
        {
            return new Avalonia.Media.SolidColorBrush { Color = Avalonia.Media.Color.FromUInt32(4281087556u) };
        }
    }
}
