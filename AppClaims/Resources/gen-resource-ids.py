#!/usr/bin/env python3
"""The app's Android resource files and its Resource id classes, derived from the ids its code uses.

Re-run (from anywhere; needs Debian's aapt and android-framework-res: apt-get install -y aapt android-framework-res):
    python3 AppClaims/Resources/gen-resource-ids.py          # both steps
    python3 AppClaims/Resources/gen-resource-ids.py files    # step 1 only
    python3 AppClaims/Resources/gen-resource-ids.py ids      # step 2 only
    python3 AppClaims/Resources/gen-resource-ids.py resx     # the AppResources.resx files (step 3)

Step 1 (files)
Scans AppClaims/src/**/*.cs for Resource.<Kind>.<name> (any qualifier except Android.Resource, the
framework's) and for "@type/name" in attributes (also in the layouts), and writes under AppClaims/Resources/:
  values/strings.xml colors.xml dimens.xml styles.xml integers.xml arrays.xml ids.xml attrs.xml
      (values from the names: a string is its name, a colour #000000, a dimen 0dp, a style empty; a styleable empty,
      unless attrs.xml declares its attributes, which are kept)
  drawable/, mipmap/: blank <shape/> placeholders; anim/, transition/, menu/, xml/, raw/, font/: minimal files
  File names are lower case (as Xamarin names them): Resource.Layout.Main is layout/main.xml.
  layout/<name>.xml: root LinearLayout + one view per id the inflating class looks up (type from
      FindViewById<T>; Android's views by their Java names, the app's own views by their C# full name,
      e.g. App.Claims.PinButton2), for each layout that has no file yet. Layouts already there (written by hand) are kept.

Step 2 (ids) runs aapt on these files and Properties/AndroidManifest.xml, with a values/public.xml (in a temporary
copy) that pins every id: those the src/**/Resource*.Designer.cs files already give keep their numbers, and so do those of
the last run's output; new names are numbered in their kind's type past every number the Designer files, the code (ids
written as numbers) and the last output use. It writes
AppClaims/src/Resource.Ids.g.cs: the kinds and names the Designer files lack, as partial nested classes of
  App.Claims.Resource            - every resource (the bare `Resource.` of the files in namespace App.Claims), and the
                                   attributes of the styleables
  the other Resource classes the code names (Bravavel.Mobile.MyBravavel.Droid.Resource, ...): the names used through them.
The same name has the same id in every class.

Step 3 (resx) writes the AppResources.resx of the .resx accessors (see gen_resx).
"""
import collections, glob, os, re, sys
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, '..', 'src')

KINDS = {'String': 'string', 'Color': 'color', 'Dimension': 'dimen', 'Style': 'style', 'Integer': 'integer',
         'Array': 'array', 'Id': 'id', 'Menu': 'menu', 'Animation': 'anim', 'Animator': 'animator',
         'Raw': 'raw', 'Transition': 'transition', 'Mipmap': 'mipmap', 'Font': 'font', 'Styleable': 'styleable',
         'Attribute': 'attr', 'Layout': 'layout', 'Drawable': 'drawable', 'Boolean': 'bool', 'Plurals': 'plurals',
         'Xml': 'xml', 'Interpolator': 'interpolator'}
REF = re.compile(r'(?<![\w.])((?:global::)?(?:\w+\.)*?)(Resource|AppResource)\.([A-Z]\w*)\.(\w+)')
ATTR = re.compile(r'"@(string|style|drawable|color|xml|integer|mipmap|layout|dimen|anim|array|raw)/([\w.]+)"')
LOOKUP = re.compile(r'(?:FindViewById|FindView|RequireViewById)\s*<\s*([\w.:]+)\s*>\s*\(\s*[^()]*?(?:Resource)\.Id\.(\w+)')
CAST = re.compile(r'\(\s*([\w.:]+)\s*\)\s*[\w.?]*FindViewById\s*\(\s*[^()]*?Resource\.Id\.(\w+)')
LITERAL = re.compile(r'(?<![\w.])21\d{8}(?![\w.])')
CONTAINER = re.compile(r'\.(?:Replace|Add)\s*\(\s*[^()]*?Resource\.Id\.(\w+)')

# C# type -> Java class name for the widgets the code looks up (android.widget/view/webkit short names are
# valid in layouts).
PKG = {
    'Android.Widget': '', 'Android.Views': '', 'Android.Webkit': '',
    'AndroidX.AppCompat.Widget': 'androidx.appcompat.widget', 'AndroidX.RecyclerView.Widget': 'androidx.recyclerview.widget',
    'AndroidX.ConstraintLayout.Widget': 'androidx.constraintlayout.widget', 'AndroidX.CardView.Widget': 'androidx.cardview.widget',
    'AndroidX.ViewPager.Widget': 'androidx.viewpager.widget', 'AndroidX.ViewPager2.Widget': 'androidx.viewpager2.widget',
    'AndroidX.SwipeRefreshLayout.Widget': 'androidx.swiperefreshlayout.widget', 'AndroidX.Core.Widget': 'androidx.core.widget',
    'AndroidX.CoordinatorLayout.Widget': 'androidx.coordinatorlayout.widget', 'AndroidX.DrawerLayout.Widget': 'androidx.drawerlayout.widget',
    'AndroidX.Fragment.App': 'androidx.fragment.app',
    'Google.Android.Material.TextField': 'com.google.android.material.textfield', 'Google.Android.Material.Button': 'com.google.android.material.button',
    'Google.Android.Material.Tabs': 'com.google.android.material.tabs', 'Google.Android.Material.AppBar': 'com.google.android.material.appbar',
    'Google.Android.Material.BottomNavigation': 'com.google.android.material.bottomnavigation', 'Google.Android.Material.Card': 'com.google.android.material.card',
    'Google.Android.Material.Chip': 'com.google.android.material.chip', 'Google.Android.Material.FloatingActionButton': 'com.google.android.material.floatingactionbutton',
    'Google.Android.Material.SwitchMaterial': 'com.google.android.material.switchmaterial', 'Google.Android.Material.ProgressIndicator': 'com.google.android.material.progressindicator',
    'Google.Android.Material.ImageView': 'com.google.android.material.imageview', 'Google.Android.Material.CheckBox': 'com.google.android.material.checkbox',
    'Google.Android.Material.Navigation': 'com.google.android.material.navigation',
    'Com.Airbnb.Lottie': 'com.airbnb.lottie', 'Com.EightbitLab.BlurViewBinding': 'eightbitlab.com.blurview',
    'MaterialBanner': 'com.sergivonavi.materialbanner',
}
WIDGETS = {
    'Android.Widget': 'TextView Button ImageView ImageButton EditText LinearLayout FrameLayout RelativeLayout ScrollView Spinner '
                      'CheckBox RadioButton RadioGroup Switch ProgressBar ListView CheckedTextView SeekBar NumberPicker '
                      'HorizontalScrollView TableLayout TableRow GridLayout GridView Space ToggleButton VideoView RatingBar '
                      'ViewFlipper AutoCompleteTextView DatePicker TimePicker CalendarView ExpandableListView Toolbar SearchView '
                      'CompoundButton AbsListView AdapterView ViewAnimator ViewSwitcher TextSwitcher ImageSwitcher',
    'Android.Views': 'View ViewGroup SurfaceView TextureView ViewStub',
    'Android.Webkit': 'WebView',
    'AndroidX.AppCompat.Widget': 'Toolbar SearchView AppCompatTextView AppCompatButton AppCompatImageView AppCompatImageButton '
                                 'AppCompatEditText AppCompatSpinner AppCompatCheckBox AppCompatRadioButton SwitchCompat '
                                 'AppCompatCheckedTextView AppCompatSeekBar AppCompatAutoCompleteTextView LinearLayoutCompat',
    'AndroidX.RecyclerView.Widget': 'RecyclerView', 'AndroidX.ConstraintLayout.Widget': 'ConstraintLayout Guideline Group Barrier',
    'AndroidX.CardView.Widget': 'CardView', 'AndroidX.ViewPager.Widget': 'ViewPager', 'AndroidX.ViewPager2.Widget': 'ViewPager2',
    'AndroidX.SwipeRefreshLayout.Widget': 'SwipeRefreshLayout', 'AndroidX.Core.Widget': 'NestedScrollView ContentLoadingProgressBar',
    'AndroidX.CoordinatorLayout.Widget': 'CoordinatorLayout', 'AndroidX.DrawerLayout.Widget': 'DrawerLayout',
    'AndroidX.Fragment.App': 'FragmentContainerView',
    'Google.Android.Material.TextField': 'TextInputLayout TextInputEditText', 'Google.Android.Material.Button': 'MaterialButton MaterialButtonToggleGroup',
    'Google.Android.Material.Tabs': 'TabLayout', 'Google.Android.Material.AppBar': 'AppBarLayout CollapsingToolbarLayout MaterialToolbar',
    'Google.Android.Material.BottomNavigation': 'BottomNavigationView', 'Google.Android.Material.Card': 'MaterialCardView',
    'Google.Android.Material.Chip': 'Chip ChipGroup', 'Google.Android.Material.FloatingActionButton': 'FloatingActionButton ExtendedFloatingActionButton',
    'Google.Android.Material.SwitchMaterial': 'SwitchMaterial', 'Google.Android.Material.ProgressIndicator': 'LinearProgressIndicator CircularProgressIndicator',
    'Google.Android.Material.ImageView': 'ShapeableImageView', 'Google.Android.Material.CheckBox': 'MaterialCheckBox',
    'Google.Android.Material.Navigation': 'NavigationView',
    'Com.Airbnb.Lottie': 'LottieAnimationView', 'Com.EightbitLab.BlurViewBinding': 'BlurView', 'MaterialBanner': 'Banner',
}
NS_OF = collections.defaultdict(list)
for ns, names in WIDGETS.items():
    for n in names.split():
        NS_OF[n].append(ns)


def files():
    for root, _, fs in os.walk(SRC):
        for f in sorted(fs):
            if f.endswith('.cs'):
                p = os.path.join(root, f)
                with open(p, encoding='utf-8-sig', errors='replace') as h:
                    yield p, h.read()


APP_TYPES = {}  # the app's own view classes: name -> element name in a layout (the C# type's full name)


def java_name(t, text):
    """Java class name for C# type t as written in a file with the given text."""
    aliases = dict(re.findall(r'^\s*using\s+(\w+)\s*=\s*(?:global::)?([\w.]+)\s*;', text, re.M))
    t = t.replace('global::', '')
    head, _, rest = t.partition('.')
    if head in aliases:
        t = aliases[head] + ('.' + rest if rest else '')
    if '.' in t:
        ns, _, n = t.rpartition('.')
        if ns in PKG:
            return 'FrameLayout' if n == 'ViewGroup' else (PKG[ns] + '.' + n) if PKG[ns] else n
        if n in APP_TYPES:
            return APP_TYPES[n]
        return t.lower().rpartition('.')[0] + '.' + n if ns.startswith(('Android', 'Google', 'Com')) else n
    usings = set(re.findall(r'^\s*using\s+(?:global::)?([\w.]+)\s*;', text, re.M))
    cands = [ns for ns in NS_OF.get(t, []) if ns in usings] or NS_OF.get(t, [])
    if t in APP_TYPES and not [ns for ns in NS_OF.get(t, []) if ns in usings]:
        return APP_TYPES[t]
    if cands:
        ns = cands[0] if len(cands) == 1 else next((c for c in cands if c != 'Android.Widget'), cands[0])
        return (PKG[ns] + '.' + t) if PKG[ns] else t
    if t == 'ViewGroup':
        return 'FrameLayout'
    return 'View' if t == 'View' else 'App.Claims.' + t   # a view of the app's that no file defines yet


def owner(q, cls, text):
    """The Resource class that a reference q + cls resolves to, as the C# compiler would bind it."""
    q = q.replace('global::', '')
    if cls == 'AppResource':
        return 'Resource'          # `using AppResource = Resource;` binds the global Resource
    if q:
        return q + 'Resource'
    ns = re.search(r'^\s*namespace\s+([\w.]+)', text, re.M).group(1)
    for droid in ('Bravavel.Mobile.MyBravavel.Droid', 'Bravavel.Mobile.GarvaRel.Droid'):
        if ns.startswith(droid):
            return droid + '.Resource'
    return ns + '.Resource'


def scan():
    refs = collections.defaultdict(set)       # android type -> names
    used = collections.defaultdict(lambda: collections.defaultdict(set))  # Resource class -> C# kind -> names
    layout_files = collections.defaultdict(set)
    id_type = {}
    placed = collections.defaultdict(dict)    # layout -> {id: java type}
    known, _ = existing()
    by_value = {v: (kind, n) for cls in known for kind, names in known[cls].items() for n, v in names.items()}
    # Ids written as numbers (2131558754) that a Designer file names are read as Resource.<Kind>.<name>.
    texts = [(p, LITERAL.sub(lambda m: 'Resource.%s.%s' % by_value[int(m.group(0))] if int(m.group(0)) in by_value
                             else m.group(0), text)) for p, text in files() if p != OUT and 'Designer' not in os.path.basename(p)]
    for (t, n) in literals(by_value):
        refs[t].add(n)
    # Resources that the layouts written by hand name (e.g. a button bar's titles).
    for p in glob.glob(os.path.join(HERE, 'layout', '*.xml')):
        for m in ATTR.finditer(open(p).read()):
            refs[m.group(1)].add(m.group(2))
    for p, text in texts:
        for m in re.finditer(r'\bclass (\w+)\s*(?:<[^>]*>)?\s*:\s*([\w.]+)', text):
            if re.search(r'(View|Layout|Button|TextView|Group|Spinner|Bar|Picker|Image\w*|EditText|Toolbar|WebView|Pager)$', m.group(2)):
                APP_TYPES.setdefault(m.group(1), 'App.Claims.' + m.group(1))
    per_layout_ids = collections.defaultdict(list)
    class_layouts = collections.defaultdict(set)   # class -> layouts its files name
    class_orphans = collections.defaultdict(list)  # class -> ids its files look up in a layout they don't name
    bases = {}
    for p, text in texts:
        layouts = []
        cls = re.search(r'\bclass (\w+)\s*(?:<[^>]*>)?\s*(?::\s*([\w.]+))?', text)
        cls, base = (cls.group(1), (cls.group(2) or '').rpartition('.')[2]) if cls else (None, None)
        bases.setdefault(cls, base)
        for m in REF.finditer(text):
            q, kind, name = m.group(1), m.group(3), m.group(4)
            if q.replace('global::', '').endswith('Android.') or kind not in KINDS:
                continue
            refs[KINDS[kind]].add(name)
            used[owner(q, m.group(2), text)][kind].add(name)
            if kind == 'Layout':
                layouts.append((m.start(), name))
                layout_files[name].add(p)
        inflated = [(m.start(), m.group(1), m.group(2)) for m in re.finditer(
            r'(\w+)\s*=\s*[^;=]*?Inflate\s*\(\s*(?:[\w.:]*\.)?Resource\.Layout\.(\w+)', text)]
        for m in ATTR.finditer(text):
            refs[m.group(1)].add(m.group(2))
        types = {}
        for m in LOOKUP.finditer(text):
            types.setdefault(m.group(2), java_name(m.group(1), text))
        for m in CAST.finditer(text):
            types.setdefault(m.group(2), java_name(m.group(1), text))
        for m in CONTAINER.finditer(text):
            types.setdefault(m.group(1), 'FrameLayout')
        for n, t in types.items():
            if t not in ('View', 'ViewGroup') or n not in id_type:
                id_type[n] = t
        for m in re.finditer(r'(?<![\w.])(?:(?:\w+\.)*)(?:Resource|AppResource)\.Id\.(\w+)', text):
            if m.group(0).startswith('Android.'):
                continue
            before = [l for pos, l in layouts if pos < m.start()]
            target = before[-1] if before else (layouts[0][1] if layouts else None)
            recv = re.search(r'(\w+)\??\.(?:FindViewById|FindView|RequireViewById)\s*(?:<[^>]*>)?\s*\(\s*$', text[max(0, m.start() - 120):m.start()])
            bound = [l for pos, v, l in inflated if pos < m.start() and recv and v == recv.group(1)]
            target = bound[-1] if bound else target
            if target:
                per_layout_ids[target].append((m.group(1), types.get(m.group(1))))
            elif cls:
                class_orphans[cls].append((m.group(1), types.get(m.group(1))))
        class_layouts[cls].update(l for _, l in layouts)
    # A base class's lookups in the layout its subclass names (LayoutId => Resource.Layout.x) go to that layout.
    for cls, base in bases.items():
        seen = {cls}
        while base in bases and base not in seen:
            seen.add(base)
            for l in class_layouts[cls]:
                per_layout_ids[l].extend(class_orphans.get(base, ()))
            base = bases[base]
    for l in refs['layout']:
        for n, t in per_layout_ids.get(l, []):
            if placed[l].get(n, 'View') in ('View', 'FrameLayout'):
                placed[l][n] = t or id_type.get(n, 'View')
    return refs, placed, id_type, used


def put(path, body):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'w') as f:
        f.write(body)


def values(name, items):
    if not items:
        return
    put(os.path.join(HERE, 'values', name + '.xml'),
        '<?xml version="1.0" encoding="utf-8"?>\n<resources>\n' + ''.join('    %s\n' % i for i in items) + '</resources>\n')


# Strings the code parses as numbers (int.Parse(GetString(...))): ids of views inside the map's own view, which
# the map stand-in doesn't have.
NUMERIC_STRINGS = {'google_map_gms_up_id': '1', 'google_map_gms_up_location_id': '2'}
# Drawables the code casts to RotateDrawable (DatePickerBinding's progress icon, by its number 2131231610).
ROTATE_DRAWABLES = {'sync_rotate'}
ROTATE_DRAWABLE = '<rotate xmlns:android="http://schemas.android.com/apk/res/android" />\n'


def declared_styleables():
    """{name: element} for the styleables whose attributes attrs.xml declares (written by hand; kept as they are)."""
    path = os.path.join(HERE, 'values', 'attrs.xml')
    text = open(path).read() if os.path.exists(path) else ''
    return {m.group(1): m.group(0) for m in re.finditer(r'<declare-styleable name="(\w+)">.*?</declare-styleable>', text, re.S)}


def write(refs, placed, id_type):
    s = sorted
    values('strings', ['<string name="%s">%s</string>' % (n, escape(NUMERIC_STRINGS.get(n, n))) for n in s(refs['string'])])
    values('colors', ['<color name="%s">#000000</color>' % n for n in s(refs['color'])])
    values('dimens', ['<dimen name="%s">0dp</dimen>' % n for n in s(refs['dimen'])])
    values('styles', ['<style name="%s" />' % n for n in s(refs['style'])])
    values('integers', ['<integer name="%s">0</integer>' % n for n in s(refs['integer'])])
    values('arrays', ['<string-array name="%s" />' % n for n in s(refs['array'])])
    values('bools', ['<bool name="%s">false</bool>' % n for n in s(refs['bool'])])
    values('plurals', ['<plurals name="%s"><item quantity="other">%s</item></plurals>' % (n, n) for n in s(refs['plurals'])])
    values('ids', ['<item type="id" name="%s" />' % n for n in s(refs['id'])])
    declared = declared_styleables()
    values('attrs', [declared.get(n, '<declare-styleable name="%s" />' % n) for n in s(refs['styleable'])])
    for kind, body in (('drawable', '<shape xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('mipmap', '<shape xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('anim', '<set xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('animator', '<set xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('transition', '<transitionSet xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('interpolator', '<linearInterpolator xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('menu', '<menu xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('xml', '<PreferenceScreen xmlns:android="http://schemas.android.com/apk/res/android" />\n'),
                       ('font', '<font-family xmlns:android="http://schemas.android.com/apk/res/android" />\n')):
        for n in refs[kind]:
            shape = ROTATE_DRAWABLE if kind == 'drawable' and n in ROTATE_DRAWABLES else body
            put(os.path.join(HERE, kind, n.lower() + '.xml'), '<?xml version="1.0" encoding="utf-8"?>\n' + shape)
    for n in refs['raw']:
        put(os.path.join(HERE, 'raw', n.lower() + '.txt'), '')
    for n in s(refs['layout']):
        path = os.path.join(HERE, 'layout', n.lower() + '.xml')
        if os.path.exists(path):
            continue
        views = ''.join('    <%s\n        android:id="@+id/%s"\n        android:layout_width="match_parent"\n'
                        '        android:layout_height="wrap_content" />\n' % (t, i) for i, t in placed.get(n, {}).items())
        put(path, '<?xml version="1.0" encoding="utf-8"?>\n<LinearLayout xmlns:android="http://schemas.android.com/apk/res/android"\n'
                  '    android:layout_width="match_parent"\n    android:layout_height="match_parent"\n'
                  '    android:orientation="vertical">\n' + views + '</LinearLayout>\n')


# aapt (1) keeps type 1 for attr: anim, type 1 in the numbers the code shows, goes to 0x17, unused there.
TYPE_BYTE = {'anim': 23, 'animator': 2, 'array': 3, 'attr': 4, 'bool': 5, 'color': 6, 'dimen': 7, 'drawable': 8,
             'font': 9, 'id': 10, 'integer': 11, 'interpolator': 12, 'layout': 13, 'menu': 15, 'mipmap': 16,
             'plurals': 17, 'raw': 18, 'string': 19, 'style': 20, 'transition': 21, 'xml': 22}
FILE_KINDS = {'layout', 'drawable', 'menu', 'anim', 'animator', 'raw', 'transition', 'mipmap', 'font', 'xml', 'interpolator'}
CS_KIND = {v: k for k, v in KINDS.items()}
OUT = os.path.join(SRC, 'Resource.Ids.g.cs')
FRAMEWORK = '/usr/share/android-framework-res/framework-res.apk'


def android_name(atype, name):
    return name.lower() if atype in FILE_KINDS else name


def literals(by_value):
    """{(android type, name): id} for the ids written as numbers that no Designer file names: each is given a name
    made from its number (r7f1303fb) under the type its number shows, so it has a value like any other. Layouts
    (no views known) and type 1 (attr to aapt) are left out."""
    kinds = {b: t for t, b in TYPE_BYTE.items() if t != 'layout'}
    found = {int(m.group(0)) for p, text in files() if p != OUT for m in LITERAL.finditer(text)}
    return {(kinds[v >> 16 & 0xff], 'r%08x' % v): v for v in sorted(found)
            if v not in by_value and v >> 24 == 0x7f and (v >> 16 & 0xff) in kinds}


def existing():
    """{Resource class: {C# kind: {name: id}}} from the Designer files, and the nested classes not marked partial."""
    known = collections.defaultdict(lambda: collections.defaultdict(dict))
    sealed = set()
    for p, text in files():
        if not re.search(r'Resource(\.\d+)?\.Designer\.cs$', p, re.I) or p == OUT:
            continue
        ns = re.search(r'namespace\s+([\w.]+)', text)
        if not ns:
            continue
        cls = ns.group(1) + '.Resource'
        kind = None
        for line in text.splitlines():
            m = re.search(r'\bclass (\w+)', line)
            if m and m.group(1) != 'Resource':
                kind = m.group(1)
                known[cls][kind]
                if 'partial' not in line:
                    sealed.add((cls, kind))
            m = re.search(r'const int (\w+) = (\d+);', line)
            if m and kind:
                known[cls][kind][m.group(1)] = int(m.group(2))
    return known, sealed


def run_aapt(refs, known):
    """Runs aapt with the known ids pinned; returns ({android type: {name: id}}, {styleable: [ids]})."""
    import shutil, subprocess, tempfile
    tmp = tempfile.mkdtemp()
    res = os.path.join(tmp, 'res')
    os.makedirs(res)
    for d in os.listdir(HERE):
        if os.path.isdir(os.path.join(HERE, d)):
            shutil.copytree(os.path.join(HERE, d), os.path.join(res, d))
    # Every id is pinned in a values/public.xml of the copy: the Designer files' ids as they are, each new name
    # under its kind's type number (the numbering the Designer files and the numbers in the code show), past the
    # highest entry that the Designer files or the code's numbers use, so no number means two resources.
    have = {t: sorted({android_name(t, n) for n in names}) for t, names in refs.items()}
    # The declared styleables' attributes in their order: a styleable's array lists its attributes by id.
    have['attr'] = have.get('attr', []) + [a for body in declared_styleables().values()
                                           for a in re.findall(r'<attr name="(\w+)"', body) if a not in have.get('attr', [])]
    pins = {}
    for cls in sorted(known):
        for kind, names in known[cls].items():
            for n, v in names.items():
                a = android_name(KINDS[kind], n)
                if a in have.get(KINDS[kind], ()):
                    pins.setdefault((KINDS[kind], a), v)
    pins.update(literals({v for cls in known for names in known[cls].values() for v in names.values()}))
    used = {v for cls in known for names in known[cls].values() for v in names.values()}
    used |= {int(m.group(0)) for p, text in files() if p != OUT for m in LITERAL.finditer(text)}
    # The last run's numbers stay with their names, so that a new name doesn't renumber the others.
    previous = open(OUT).read() if os.path.exists(OUT) else ''
    pinned = set(pins.values())
    for block in re.finditer(r'public partial class (\w+)\s*\{([^{}]*)\}', previous):
        t = KINDS.get(block.group(1))
        names = {a.replace('.', '_'): a for a in have.get(t, ())}
        for n, v in re.findall(r'const int (\w+) = (\d+);', block.group(2)):
            a = names.get(android_name(t, n))
            if a and (t, a) not in pins and int(v) not in pinned:
                pins[(t, a)] = int(v)
                pinned.add(int(v))
            used.add(int(v))
    for t, names in have.items():
        if t == 'styleable':
            continue
        top = max([v & 0xffff for v in used if v >> 16 == 0x7f00 | TYPE_BYTE[t]] + [-1])
        for a in names:
            if (t, a) not in pins:
                top += 1
                pins[(t, a)] = 0x7f000000 | TYPE_BYTE[t] << 16 | top
    with open(os.path.join(res, 'values', 'public.xml'), 'w') as f:
        f.write('<resources>\n' + ''.join('<public type="%s" name="%s" id="0x%08x" />\n' % (t, n, v)
                                          for (t, n), v in sorted(pins.items())) + '</resources>\n')
    subprocess.run(['aapt', 'package', '-f', '-m', '-J', tmp, '-S', res, '-I', FRAMEWORK,
                    '-M', os.path.join(HERE, '..', 'Properties', 'AndroidManifest.xml')], check=True)
    java = open(next(os.path.join(r, 'R.java') for r, _, fs in os.walk(tmp) if 'R.java' in fs)).read()
    shutil.rmtree(tmp)
    ids = collections.defaultdict(dict)
    arrays = {}
    for block in re.finditer(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
        for m in re.finditer(r'int (\w+)=(0x[0-9a-fA-F]+);', block.group(2)):
            ids[block.group(1)][m.group(1)] = int(m.group(2), 16)
        for m in re.finditer(r'int\[\] (\w+) = \{([^}]*)\}', block.group(2)):
            arrays[m.group(1)] = [int(x, 16) for x in re.findall(r'0x[0-9a-fA-F]+', m.group(2))]
    for (t, n), v in pins.items():
        assert ids[t][n.replace('.', '_')] == v, (t, n)
    return ids, arrays


def gen_ids():
    refs, _, _, used = scan()
    known, sealed = existing()
    ids, arrays = run_aapt(refs, known)
    targets = {'App.Claims.Resource': {CS_KIND[t]: {n.replace('.', '_') for n in names}
                                       for t, names in refs.items() if t in CS_KIND}}
    # The attributes of the declared styleables (by their ids in the styleable arrays), so their names are known.
    attr_names = {v: n for n, v in ids['attr'].items()}
    targets['App.Claims.Resource'].setdefault('Attribute', set()).update(
        attr_names[v] for n in refs['styleable'] for v in arrays[n] if v in attr_names)
    for cls, kinds in used.items():
        if cls != 'App.Claims.Resource':
            targets[cls] = kinds
    out = ['#pragma warning disable 1591', '// Generated by AppClaims/Resources/gen-resource-ids.py (aapt over AppClaims/Resources); do not edit.', '']
    for cls in sorted(targets):
        ns, _, name = cls.rpartition('.')
        ind = '\t' if ns else ''
        body = []
        for kind in sorted(targets[cls]):
            names = sorted(targets[cls][kind] - set(known[cls].get(kind, {})))
            if not names:
                continue
            if (cls, kind) in sealed:
                sys.exit('%s.%s in a Designer file needs `partial` to take %s' % (cls, kind, names))
            atype = KINDS[kind]
            body.append('%s\tpublic partial class %s\n%s\t{' % (ind, kind, ind))
            for n in names:
                if kind == 'Styleable':
                    body.append('%s\t\tpublic static int[] %s = new int[] { %s};' % (ind, n, ''.join('%d, ' % v for v in arrays[n])))
                else:
                    body.append('%s\t\tpublic const int %s = %d;' % (ind, n, ids[atype][android_name(atype, n).replace('.', '_')]))
            body.append('%s\t}' % ind)
        if not body:
            continue
        if ns:
            out += ['namespace ' + ns, '{']
        out += ['%spublic partial class %s' % (ind, name), ind + '{'] + body + [ind + '}']
        if ns:
            out.append('}')
        out.append('')
    out.append('#pragma warning restore 1591')
    with open(OUT, 'w') as f:
        f.write('\n'.join(out) + '\n')


def gen_resx():
    """AppResources.resx of the .resx accessor AppResources (its pieces are under MyBravavel/ and GarvaRel/): the
    values its Designer's doc comments show ("Looks up a localized string similar to X."); a key hidden behind
    StringTable3 keeps its placeholder as its value; a key whose accessor shows no value is its name (as in strings.xml)."""
    import html
    entries, names = {}, []
    for p in sorted(glob.glob(os.path.join(SRC, 'Bravavel/Mobile/*/Core/Resources/*.cs'))):
        text = open(p, encoding='utf-8-sig').read()
        for m in re.finditer(r'similar to (.*)\.\n\s*/// </summary>\s*internal static string \w+\s*\{\s*get\s*\{\s*'
                             r'return \w+\.GetString\("(\w+)"', text):
            entries[m.group(2)] = html.unescape(m.group(1))
        for m in re.finditer(r'GetString\((?:global::)?(?:App\.Claims\.)?StringTable3\.Get\((\d+)\)', text):
            entries[m.group(1)] = m.group(1)
        for m in re.finditer(r'GetString\("(\w+)"', text):
            names.append(m.group(1))
    for name in names:
        entries.setdefault(name, name)
    with open(os.path.join(SRC, 'Bravavel/Mobile/MyBravavel/Core/Resources/AppResources.resx'), 'w') as f:
        f.write('<?xml version="1.0" encoding="utf-8"?>\n<root>\n'
                '  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>\n'
                '  <resheader name="version"><value>2.0</value></resheader>\n'
                '  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n'
                '  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>\n'
                + ''.join('  <data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (k, escape(v)) for k, v in entries.items())
                + '</root>\n')


def main():
    step = sys.argv[1] if len(sys.argv) > 1 else 'all'
    if step in ('resx', 'all'):
        gen_resx()
    if step in ('files', 'all'):
        write(*scan()[:3])
    if step in ('ids', 'all'):
        gen_ids()


if __name__ == '__main__':
    main()
